/*
 * Runs a power-saving mode that lowers the frame rate and turns effects off, and stores the choice
 * in PlayerPrefs under "PowerSaveMode". Init subscribes to the button and, if the saved value is
 * 1, replays a click so the normal path applies the settings. Each click flips the flag, applies
 * the settings through the singletons, then updates both toggle visuals.
 */
using UnityEngine;

public class PowerSavingUI : MonoBehaviour 
{
	public tk2dUIToggleButton tk2dToggle;
	public SpriteButton button;
	public ToggleSprite toggleSprite;

	bool on;


	public void Init()
	{
		button.OnClick += OnClickButtonHandler;
		// The flag starts false so that the replayed click below flips it to true.
		on = false;
		if (PlayerPrefs.HasKey("PowerSaveMode") && PlayerPrefs.GetInt("PowerSaveMode") == 1)
			OnClickButtonHandler();
	}


	public void OnClickButtonHandler()
	{
		on = !on;

		ToggleSprite(on);
		UpdateUI();
	}

	public void UpdateUI()
	{
		tk2dToggle.IsOn = on;
		toggleSprite.IsEnabled = on;
	}

	void ToggleSprite(bool value)
	{
        if (!value)
        {
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = 60;
            PlayerPrefs.SetInt("PowerSaveMode", 0);
        }
        else
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
            PlayerPrefs.SetInt("PowerSaveMode", 1);
        }

        MonoSingleton<UIManager>.Instance.ToggleEffects(!value);
		MonoSingleton <CreatureSpawnManager>.Instance.hasEffect = !value;
        MonoSingleton <GameManager>.Instance.TogglePowerSave(value);
	}
}
