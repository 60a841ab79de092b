/*
 * Event-chest variant of the chest popup: it reads and deducts event chests, rolls parts with only
 * the first weight nonzero, and uses its own shop items and particle pool. It adds a co-op event
 * mission panel whose claim button awards the rewards and flies one particle per event chest to
 * the badge. It also shows a countdown to the event end, driven from Update, and a lock overlay
 * when event data did not load from the server.
 */
using UnityEngine;
using DG.Tweening;

public class CoopEventChestPopUp : CoopChestPopUp
{
	public tk2dTextMesh missionProgressText;
	public GameObject missionProgressObject;
	public GameObject claimMissionRewardButtonObject;
	public SpriteButton claimMissionRewardButton;
	public tk2dTextMesh timeLeftText;
	public EventChestIAPItem[] eventChestIAPItems;
	public GameObject missionCompleteObject;

	public GameObject lockedObject;
	public tk2dTextMesh lockedText;

	/// <summary>
	/// Seconds left until the event ends, recomputed on show and decreased each frame.
	/// </summary>
	private double timeRemaining;
	private bool isUpdating = true;

	protected override int GetUnopenedChestCount ()
	{
		return CoopManager.Instance.UnopenedEventChests;
	}

	protected override void GiveChestParts ()
	{
		for (int i = 0; i < 3; i++) 
		{
			// The base passes weights in the order legendary, rare, common, so (1, 0, 0) leaves
			// only the first weight. Unlike the base, this roll never resets the drop weights.
			var settings = CustomCreatureManager.Instance.GetRandomCustomCreaturePartSettings( 1, 0, 0 );

			CustomCreatureManager.Instance.AcquireNewPart( settings, false );

			chestCustomCreatureParts[i].UpdateItem( settings );
		}
	}

	protected override void DeductChest ()
	{
		CoopManager.Instance.AddEventChest( -1 );
	}

	protected override void InitChestIAPItems ()
	{
		// Unlike the base, these items are not bound to shop entries by index; each is only
		// initialised and subscribed.
		for (int i = 0; i < eventChestIAPItems.Length; i++) 
		{
			eventChestIAPItems[i].Init();
			eventChestIAPItems[i].OnChestPurchased += ChestPurchasedHandler;
		}
	}

	public override bool Init ()
	{
		if (base.Init ()) 
		{
			claimMissionRewardButton.OnClick += ClaimMissionRewardButtonClickHandler;

			if(setCompleteText != null)
				setCompleteText.gameObject.SetActiveWithCheck(false);

			return true;
		}

		return false;
	}

	private void ClaimMissionRewardButtonClickHandler ()
	{
		MissionManager.Mission mission = MissionManager.Instance.CoopEventMission;
		if (mission.IsTargetComplete) 
		{
			int numOfEventChest = 0;
			for (int i = 0; i < mission.Rewards.Length; i++) 
			{
				var rewardData = RewardManager.Instance.GiveReward(mission.Rewards[i]);

				var type = rewardData.type;
				switch (type) {
				case RewardItemData.RewardType.EventChest:
					{
						// The amount is assigned rather than added, so if several EventChest
						// rewards are present, the last one sets the particle count.
						numOfEventChest = rewardData.amount;
						break;
					}
				}
			}

			PlayEventChestParticleEffect( numOfEventChest, claimMissionRewardButton.transform.position );

			mission.Complete();

			var chestEvent = EventsManager.Instance.GetEventByEventCode("EASTER2018_COOP");
			if (chestEvent != null) 
			{
				// Completed rounds are padded to two digits, so round 3 sends "03"; showing the
				// popup sends "00".
				AnalyticsManager.SendDesignEvent( string.Format( "Events:{0}:Collected:{1}", chestEvent.eventCode, mission.CompletedRounds.ToString( "D2" )));
			}
			
			UpdateMission();
			UpdateChestButton();
			UpdateDescriptionText();
			UpdateChestAlert();
			GameManager.Instance.SaveGame(true);
		}
	}

	private void Update ()
	{
		if (isUpdating) 
		{
			// The label is redrawn before the check, so the frame that reaches zero still shows
			// "0:00:00" before ticking stops.
			UpdateTimeLeft();
			if (timeRemaining <= 0)
				isUpdating = false;
			timeRemaining -= Time.deltaTime;
		}
	}

	protected override void PrepareBeforeShowPopUp ()
	{
		base.PrepareBeforeShowPopUp ();

		UpdateMission();

		for (int i = 0; i < eventChestIAPItems.Length; i++) 
		{
			eventChestIAPItems[i].UpdateDisplayInfo();
		}

		var chestEvent = EventsManager.Instance.GetEventByEventCode("EASTER2018_COOP");
		if (chestEvent != null) 
		{
			// If the event is not found, timeRemaining keeps its previous value.
			timeRemaining = chestEvent.endDate.Subtract( TimeManager.Instance.ServerUtcTime ).TotalSeconds;
			AnalyticsManager.SendUniqueDesignEvent( chestEvent.eventCode, string.Format( "Events:{0}:Collected:00", chestEvent.eventCode ) );
		}

		if (EventsManager.Instance.IsEventLoadedFromServer) 
		{
			if (lockedObject != null)
				lockedObject.SetActiveWithCheck(false);
		}
		else
		{
			if (lockedObject != null) 
			{
				lockedObject.SetActiveWithCheck(true);
				lockedText.SetLanguageText( "ui_text_error_serverconnection", "Game");
			}
		}

		if(setCompleteText != null)
			setCompleteText.gameObject.SetActiveWithCheck(false);

		UpdateTimeLeft();
		isUpdating = true;
	}

	protected void UpdateMission()
	{
		// The mission panel is optional; without its progress object, none of the mission UI is
		// touched.
		if (missionProgressObject == null)
			return;

		MissionManager.Mission mission = MissionManager.Instance.CoopEventMission;
		
		missionProgressText.SetText( string.Format("{0}/{1}", mission.CurrentProgress, mission.Target), true);

		// There are three states. A finished mission shows only the completion object; a target
		// not yet reached shows progress; a reached but unclaimed target shows the claim button.
		if (mission.IsMissionComplete) 
		{
			claimMissionRewardButtonObject.SetActiveWithCheck(false);
			missionProgressObject.SetActiveWithCheck(false);
			missionCompleteObject.SetActiveWithCheck(true);
		}
		else if(!mission.IsTargetComplete)
		{
			claimMissionRewardButtonObject.SetActiveWithCheck(false);
			missionProgressObject.SetActiveWithCheck(true);
			missionCompleteObject.SetActiveWithCheck(false);
		}
		else 
		{
			claimMissionRewardButtonObject.SetActiveWithCheck(true);
			missionProgressObject.SetActiveWithCheck(false);
			missionCompleteObject.SetActiveWithCheck(false);
		}
	}

	protected virtual void UpdateTimeLeft()
	{
		var label = string.Empty;
		// The placeholder wins whenever server time is unsynced, whatever timeRemaining holds.
		if (!TimeManager.Instance.IsServerTimeSync) 
		{
			label = "--:--:--";
		}
		else if (timeRemaining > 0) 
		{
			label = timeRemaining.SecondsToHourMinutesString();
		} 
		else 
		{
			label = "0:00:00";
		}
		// Placeholders are arranged so the label {1} sits between the highlight colour code {2}
		// and the white code {3}, after the caption {0}.
		timeLeftText.SetText( string.Format("{0} {2}{1}{3}", Evmevan.Language.Get("ui_text_timeleft","Game"), label, ColorSettingManager.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);

	}

	protected override void UpdateDescriptionText()
	{
		if (chestCount > 0) 
		{
			descriptionText.SetLanguageText("ui_popup_coopchest_text_open", "Game");
		}
		else if(MissionManager.Instance.CoopEventMission.IsMissionComplete) 
		{
			descriptionText.SetText(string.Empty, true);
		}
		else
		{
			descriptionText.SetLanguageText("ui_popup_coopchest_text_empty", "Game");
		}
	}

	protected override void ChestPurchasedHandler (ChestIAPItem chestIAPItem, ShopItem chestShopItem)
	{
		// Counts EventChest entries instead of the Chest entries the base counts, and then
		// refreshes every event item's display.
		var itemData = chestShopItem.GetItemData();

		var eventChestCount = 0;
		for (int i = 0; i < itemData.Length; i++) 
		{
			if (itemData[i].itemType == ShopItem.ItemType.EventChest) 
			{
				eventChestCount += (int)itemData[i].quantity;
			}
		}

		PlayEventChestParticleEffect( eventChestCount, chestIAPItem.thumbnailSprite.transform.position);
		for (int i = 0; i < eventChestIAPItems.Length; i++) 
		{
			eventChestIAPItems[i].UpdateDisplayInfo();
		}
	}

	private void PlayEventChestParticleEffect(int particleCount, Vector3 startPosition)
	{
		// Uses the same spread, force and spin as the base purchase particles, but takes them from
		// the EventChestParticle pool and launches them from any given position.
		ObjectPool pool = ObjectPoolManager.Instance.GetPool( "EventChestParticle");
		
		for (int i = 0; i < particleCount; i++)
		{
			GameObject particleObject = pool.RequestObject();
			
			ExplosionParticle explosionParticle = particleObject.GetComponent<ExplosionParticle>();
			explosionParticle.transform.position = startPosition;
			explosionParticle.SetTarget( chestAlertObject.transform );
			Quaternion spreadRotation = Quaternion.AngleAxis(Random.Range( startAngle , endAngle ), Vector3.forward);
			Vector3 explosionDirection = spreadRotation * Vector3.up;

			explosionParticle.SetExplosion( explosionDirection, explosionForce + Random.Range( - explosionForceVariance, explosionForceVariance ));
			explosionParticle.OnTargetReached += Particle_OnTargetReached;


			float startTime = Random.Range(1f, 3f);
			float time = startTime * Random.Range(0.5f, 1f);
			explosionParticle.transform.DOLocalRotate(new Vector3(0f, 0f, 360f * startTime * RandomEx.Sign()), time, RotateMode.FastBeyond360).SetEase(Ease.OutQuad);
			
			particleObject.SetActive( true );
		}
	}
}
