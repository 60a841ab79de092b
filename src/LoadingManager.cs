/*
 * Drives the startup loading screen. A single coroutine started from init runs privacy consent,
 * then audio loading, game-service login and remote settings in parallel, then cloud-save
 * reconciliation, save loading, additive scene loading and the game's own load step, advancing a
 * clipped progress bar as it goes. Cloud and login callbacks report back through the shared
 * isDoneLoading flag, which the coroutine polls each frame before it loads the save. Once a
 * minimum on-screen time has passed, canStartGame is set, and the next tap in Update starts the
 * game and destroys the loading camera and this object.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections;
using GameAnalyticsSDK;
using Evmevan.APCP;

public class LoadingManager : MonoSingleton<LoadingManager>
{
	public Camera loadingCamera;
	public Tongue tongue;
	public tk2dTextMesh loadingText;
	public tk2dClippedSprite loadingBarSprite;
	public tk2dTextMesh loadingBarText;
	public Transform bottomRightAnchor;
	public tk2dTextMesh versionText;
	public tk2dTextMesh userIDText;
	public OptionPopUp newVersionPopUp;
	public GameObject[] loadingEventFairies;

	/// <summary>
	/// Counted from the start of StartLoading; the last steps wait until this much time has passed,
	/// so a fast load still shows the screen this long.
	/// </summary>
	public float minimumLoadingTime = 5f;

	/// <summary>
	/// Set only at the very end of StartLoading; Update ignores taps until then.
	/// </summary>
	private bool canStartGame;
	private bool privacyDialogShouldBeRePrompt;

	/// <summary>
	/// Cleared before each asynchronous cloud or login request and set again by its callback;
	/// StartLoading waits while it is false. Starting true means there is no wait when no login
	/// path is taken.
	/// </summary>
	private bool isDoneLoading = true;
	private bool isWaitingForResponse = true;

	protected override void init()
	{
		base.init();

		//Screen limit fps
		Application.targetFrameRate = 60;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		loadingText.gameObject.SetActive(false);

		MonoSingleton<MultiLanguageSetting>.Instance.setLanguageAsset();
		//fade in/out the loading text
		loadingText.DOToAlpha(0.5f, 1f).SetLoops(-1, LoopType.Yoyo);
		UpdateLoadingBar(0f);

		versionText.SetText(MonoSingleton<GameVersion>.Instance.GetShortVersionString(), true);
		userIDText.SetText(string.Empty, false);

		StartCoroutine(StartLoading());
	}

	private void Update()
	{
		// Taps are ignored while the new-version popup is showing, so pressing its buttons does
		// not also start the game.
		if (Input.GetMouseButtonDown(0) && canStartGame && !newVersionPopUp.gameObject.activeSelf)
		{
			GameManager.Instance.StartGame();

			Destroy(loadingCamera.gameObject);
			Destroy(gameObject);
		}
	}

	private void ShowTongue()
	{
		tongue.StartTongueAttack();
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_ATTACK);
		// Reschedules itself by name every 5 to 10 seconds, so one call keeps the attack repeating
		// for as long as this component lives.
		Invoke("ShowTongue", UnityEngine.Random.Range(5f, 10f));
	}

	private IEnumerator StartLoading()
	{
		float gameStartedTime = Time.time;

		yield return new WaitForSeconds(0.1f);

		loadingText.GetComponent<tk2dLocalizedFont>().LocalizeAsset();
		loadingText.gameObject.SetActive(true);

		SaveGameSystem.Instance.CurrentGameDataVersion = MonoSingleton<GameVersion>.Instance.GetSaveVersionNumber();
		
		APCPAgent.Instance.initClient();
		// Consent is answered before analytics initialize and the agent connects below.
		yield return StartCoroutine(LoadPrivacyCoroutine());
		
		GameAnalytics.Initialize();
		APCPAgent.Instance.connect(null);

		int currentStep = 0;

		ParallelCoroutine pc = new ParallelCoroutine(this);
        pc.OnStepComplete += () =>
        {
			// Each finished coroutine adds 5%, so with three coroutines the bar reaches 15% when
			// all are done, just before the fixed 17% step.
			UpdateLoadingBar(++currentStep * 0.05f);
		};
        pc.AddCoroutine(LoadAudioCoroutine());
        pc.AddCoroutine(LoginGameServiceCoroutine());
		pc.AddCoroutine(LoadGameSettingsCoroutine());

		pc.Start();
		yield return pc;
		
		GameAnalytics.NewDesignEvent("Loading:LoadStart", 1f);
		bool loggedIn = MonoSingleton<CloudSaveManager>.Instance.IsUserLoggedIn;
		Debug.Log (loggedIn);

		UpdateLoadingBar(0.17f);
		
		// Logged-in users reconcile local and cloud saves; users signed into the game service but
		// not cloud save get a service login; otherwise isDoneLoading stays true and nothing is
		// awaited.
		if (MonoSingleton<CloudSaveManager>.Instance.IsUserLoggedIn)
        {
			UpdateLoadingBar(0.18f);

			userIDText.SetText(MonoSingleton<CloudSaveManager>.Instance.UserId, true);
            isDoneLoading = false;
            MonoSingleton<CloudSaveManager>.Instance.CheckCloudData(SaveGameSystem.Instance.GetSaveData(), (result) =>
			{
				UpdateLoadingBar(0.19f);
					
				switch (result)
				{
				case CloudSaveManager.CloudResult.SUCCESS:
				case CloudSaveManager.CloudResult.REQUIRE_RESTART:
					// Already merged, either local or cloud can be used first \\
					MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = true;
					isDoneLoading = true;
					break;
				case CloudSaveManager.CloudResult.ACCOUNT_INVALID_MERGED:
					// Service sign out required \\
					UpdateLoadingBar(0.2f);
					MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
					// A successful logout clears local save data and, if the game service still
					// has an account, starts a fresh login; every branch ends by setting
					// isDoneLoading, directly or through LoginCompleteCallback.
					MonoSingleton<CloudSaveManager>.Instance.Logout((logoutResult) =>
					{
						UpdateLoadingBar(0.21f);
						
						if (logoutResult == CloudSaveManager.CloudResult.SUCCESS)
						{
							SaveGameSystem.Instance.ClearSaveData();
							if (GameAgent.Instance.isLogined() && GameAgent.Instance.getAccountId() != string.Empty)
							{
								// Service sign in required \\
								UpdateLoadingBar(0.22f);
								MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
								MonoSingleton<CloudSaveManager>.Instance.LoginWithGameService(LoginCompleteCallback);
							}
							else
							{
								isDoneLoading = true;
							}
						}
						else
						{
							// Connection failure, wait to login next session \\
							isDoneLoading = true;
						}
					});
					break;
				default:
					// Cloud connection or authentication failure, \\
					// just retry at next session \\
					MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
					isDoneLoading = true;
					break;
				}
			});
        }
        else if (GameAgent.Instance.isLogined())
        {
	        // The account id can still be empty after the login flag is set, so this waits a frame
	        // at a time until it arrives.
	        while (string.IsNullOrEmpty (GameAgent.Instance.getAccountId ()))
	        {
		        yield return null;
	        }

	        UpdateLoadingBar (0.23f);
	
	        isDoneLoading = false;
	        MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
	        MonoSingleton<CloudSaveManager>.Instance.LoginWithGameService (LoginCompleteCallback);
		}

		// Blocks until whichever cloud or login callback above reports completion.
		while (!isDoneLoading)
		{
			yield return null;
		}

		UpdateLoadingBar(0.25f);
		
		bool isSaveFileLoaded = SaveGameSystem.Instance.LoadGame();

		// If the save cannot be loaded, an update dialog sends the player to the store and quits,
		// and loading stops here.
		if(!isSaveFileLoaded)
		{
			PluginAgent.Instance.callDialogBox(Evmevan.Language.Get("ui_dialog_update_title", "Game"), Evmevan.Language.Get("ui_dialog_update_message", "Game"),  Evmevan.Language.Get("ui_text_ok", "Game"), () =>
			{
				// Go to store
				Application.OpenURL("market://details?id=com.evmevan.crabwar");
				Application.Quit();
			},false);
			yield break;
		}
		
		// Loaded additively so the loading camera and this object stay alive alongside the main
		// scene until the player taps.
		var async = SceneManager.LoadSceneAsync("Main", LoadSceneMode.Additive);
		while(!async.isDone)
		{
			yield return null;
		}
		
		UpdateLoadingBar(0.4f);
		
		// UpdateLoadingBar is handed to GameManager so its load step can move the bar itself.
		yield return StartCoroutine(GameManager.Instance.StartLoad(UpdateLoadingBar));

		GameManager.Instance.HandleVersionUpgradeChanges();
		APCPAgent.Instance.showInterstitial("announcement", null);
		UpdateLoadingBar(0.99f);

		// For example, if loading is done 3 seconds in with the default minimum of 5, this waits
		// about 2 more seconds.
		while (gameStartedTime + minimumLoadingTime > Time.time)
		{
			yield return null;
		}
		
		ShowTongue();

		yield return new WaitForSeconds(0.1f);
		UpdateLoadingBar(1f);
		canStartGame = true;
		loadingText.SetText(Evmevan.Language.Get("ui_text_touchscreen", "Game"), true);

		GameAnalytics.NewDesignEvent("Loading:LoadComplete", 1f);
		// Measured after the minimum wait and the 0.1 second delay, so it is never below
		// minimumLoadingTime.
		GameAnalytics.NewDesignEvent("Loading:LoadTime", Time.time - gameStartedTime);
	}

	void LoginCompleteCallback(CloudSaveManager.CloudResult result)
	{
		// Set before the result is checked, so StartLoading resumes whether login succeeded or
		// failed.
		isDoneLoading = true;

		userIDText.SetText(MonoSingleton<CloudSaveManager>.Instance.UserId, true);

		switch (result)
		{
		case CloudSaveManager.CloudResult.SUCCESS:
		case CloudSaveManager.CloudResult.REQUIRE_RESTART:
			MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = true;
			break;
		default:
			MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
			break;
		}
	}

	void UpdateLoadingBar(float ratio)
	{
		// For example, 0.17 clips the sprite at 17% of its width, and the "0%" format shows "17%"
		// after the localized loading word.
		ratio = Mathf.Clamp01(ratio);
		loadingBarSprite.clipTopRight = new Vector2(ratio, 1f);
		string text = string.Format ("{0} {1}", Evmevan.Language.Get ("ui_text_loading", "Game"), ratio.ToString ("0%"));
		loadingText.SetText(text, true);
	}

	IEnumerator LoadAudioCoroutine()
    {
		bool isAudioDoneLoading = false;
		// If audio is already ready the wait ends at once; otherwise the loader's callback sets
		// the flag and starts the intro music, switching to the looping track 15 seconds later.
		if (!MonoSingleton<AudioManager>.Instance.IsAudioManagerReady)
		{
			isAudioDoneLoading = false;
	        MonoSingleton<AudioManager>.Instance.startLoadData(() =>
			{
				isAudioDoneLoading = true;
				MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_INTRO, 0f, 0f, true);
				DOVirtual.DelayedCall(15f, () =>
				{
					MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_LOOP, 0f, 0f, false);
				}, true);
			});
		}
		else
		{
			isAudioDoneLoading = true;
		}
		
		while(!isAudioDoneLoading)
		{
			yield return null;
		}
	}

    IEnumerator LoginGameServiceCoroutine()
    {
        bool isWaitingCallback = true;
		// The callback only ends the wait; the code it receives is not used.
		Action<GSCode> callback = (code) =>
        {
			isWaitingCallback = false;
        };

        GameAgent.createInstanceIfNeed();
		GameAgent.Instance.addExtraLoginCallback(callback);
        GameAgent.Instance.setupClient();
		yield return null; // small delay to wait setupClient to real start

		// Waits at most 10 seconds for the login callback, then removes it either way so it does
		// not stay registered.
		Timeout gameAgentConnectTimeout = TimeoutHelper.CreateTimeout(10f);
        while (!gameAgentConnectTimeout.HasReached && isWaitingCallback)
        {
            yield return null;
        }
		GameAgent.Instance.removeExtraLoginCallback(callback);
    }

	IEnumerator LoadGameSettingsCoroutine()
	{
		yield return StartCoroutine(MonoSingleton<GameSettings>.Instance.LoadSettingsCoroutine(null));
		// If settings did not load, both version checks are skipped and loading carries on.
		if (MonoSingleton<GameSettings>.Instance.IsLoaded)
		{
			// Below the required minimum, the dialog's button opens the store and quits; this
			// coroutine simply ends here.
			if (MonoSingleton<GameSettings>.Instance.MinimumVersion > MonoSingleton<GameVersion>.Instance.GetVersionCode())
			{
				PluginAgent.Instance.callDialogBox(Evmevan.Language.Get("ui_dialog_update_title", "Game"), Evmevan.Language.Get("ui_dialog_update_message", "Game"),  Evmevan.Language.Get("ui_text_ok", "Game"), () =>
				{
					// Go to store
					Application.OpenURL("market://details?id=com.evmevan.crabwar");
					Application.Quit();
				},false);
				yield break;
			}

			// A newer optional version shows a popup, and this coroutine, and so the parallel
			// step, waits until either button is pressed.
			if (MonoSingleton<GameSettings>.Instance.CurrentVersion > MonoSingleton<GameVersion>.Instance.GetVersionCode())
			{
				// ask to update, show popup and let the flow continue
				bool isWaitingForResponse = true;
				newVersionPopUp.ShowPopUp(() =>
				{
					// Go to store
					Application.OpenURL("market://details?id=com.evmevan.crabwar");
					newVersionPopUp.HidePopUp(false);
					isWaitingForResponse = false;
				},
				() =>
				{
					isWaitingForResponse = false;
				});
				while (isWaitingForResponse)
				{
					yield return null;
				}
			}
		}
	}

    IEnumerator LoadPrivacyCoroutine()
	{
        isWaitingForResponse = true;
		
		// A consent value kept in PlayerPrefs is passed to the agent and then deleted, so it is
		// applied only on the first run that finds it.
		if (PlayerPrefs.HasKey("PrivacyPolicy"))
		{
			APCPAgent.Instance.setConsent(PlayerPrefs.GetInt("PrivacyPolicy", 0) > 0);
			PlayerPrefs.DeleteKey("PrivacyPolicy");
		}
		// The callback ends the wait whatever the player answers.
		APCPAgent.Instance.showConsent("http://evmevan.com/index.php/contact-us/privacy-policy", (result) =>
		{
			isWaitingForResponse = false;
		});

		while (isWaitingForResponse)
		{
			yield return null;
		}
	}

	private IEnumerator DelayedCallback(float delay, Action action)
	{
		yield return new WaitForSeconds(delay);
		// A null action is skipped after the delay.
		if (action != null)
		{
			action();
		}
	}

	public void SetLoadingButterfly(int index, bool isBothOpen = false)
	{
		int[] directionSignArray = new int[]{-1, 1};
		// Picks -1 or 1 at random as the path direction.
		int randomDirectionSign = directionSignArray.Choice();

		// With both open, fairies 0 and 1 get opposite directions and index is ignored; otherwise
		// only the fairy at index is set.
		if (isBothOpen == true)
		{
			loadingEventFairies[0].GetComponent<PathTweenLoop>().directionSign = randomDirectionSign;
			loadingEventFairies[0].SetActive(true);
			loadingEventFairies[1].GetComponent<PathTweenLoop>().directionSign = -randomDirectionSign;
			loadingEventFairies[1].SetActive(true);
		}
		else
		{
			loadingEventFairies[index].GetComponent<PathTweenLoop>().directionSign = randomDirectionSign;
			loadingEventFairies[index].SetActive(true);
		}
	}
}
