/*
 * Activates the massive-gold power-up when the collect button is pressed, then closes itself. Each
 * showing re-enables the button and logs a GameAnalytics design event.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class FreeGoldenRayPopUp : PopUp
{
	public SpriteButton collectButton;

	public override bool Init() 
	{
		if (base.Init())
		{
			collectButton.OnClick += CollectButtonClickHandler;

			return true;
		}
		else
		{
			return false;
		}
	}

	private void CollectButtonClickHandler()
	{
		// Disabled before activating, so further taps on this showing do nothing until
		// PrepareBeforeShowPopUp enables it again.
		collectButton.IsEnabled = false;
		MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.Activate();
		
		HidePopUp();
	}

	/* Virtual methods */
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();

		collectButton.IsEnabled = true;

		GameAnalytics.NewDesignEvent("Notification:FreeGoldenRay");
	}
}
