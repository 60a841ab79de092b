using System;
using UnityEngine;

/// <summary>
/// The game's menu pop-up, opened by the HUD's settings button: a list of buttons, each opening
/// another pop-up (achievements, statistics, name, community, follow us, evolution, crystals, help), and
/// the options: power saving, notifications, sound, music and language. The achievement, crystal
/// and evolution buttons carry alert icons that the rows of those pop-ups join as children, so a
/// claimable row lights its button.
/// </summary>
public class MenuPopUp : PopUp
{
    [Serializable]
    public class Entry
    {
        public SpriteButton button;
        public PopUp popUp;
    }

    public AlertIcon achievementButtonAlertIcon;
    public AlertIcon crystalButtonAlertIcon;
    public AlertIcon evolutionButtonAlertIcon;
    /// <summary>Opens the prestige pop-up, once the player's level reaches the requirement.</summary>
    public PrestigeButton prestigeButton;

    /// <summary>The menu's buttons and the pop-up each one opens.</summary>
    public Entry[] entries = new Entry[0];

    public PowerSavingUI powerSavingUI;
    public NotificationUI notificationUI;
    /// <summary>Switch the sound effects / the music on and off (AudioManager keeps the choice).</summary>
    public SpriteButton soundButton;
    public SpriteButton musicButton;
    /// <summary>One button a language the game offers, in MultiLanguageSetting.supportedLanguages order.</summary>
    public SpriteButton[] languageButtons = new SpriteButton[0];

    /// <summary>The pop-up last opened from the menu, null while none was.</summary>
    public PopUp LastOpenedPopUp { get; private set; }

    public override bool Init()
    {
        if (base.Init())
        {
            for (int i = 0; i < entries.Length; i++)
            {
                var entry = entries[i];
                if (entry != null && entry.button != null)
                {
                    entry.button.OnClick += () => OpenEntry(entry);
                }
            }
            prestigeButton.OnClick += () => PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.PRESTIGE);
            // The option switches start from the saved choices (GameManager inits the menu at load).
            powerSavingUI.Init();
            notificationUI.Init();
            soundButton.OnClick += () => AudioManager.Instance.IsSoundOn = !AudioManager.Instance.IsSoundOn;
            musicButton.OnClick += () => AudioManager.Instance.IsMusicOn = !AudioManager.Instance.IsMusicOn;
            string[] languages = MultiLanguageSetting.Instance.supportedLanguages;
            for (int i = 0; i < languageButtons.Length && i < languages.Length; i++)
            {
                string language = languages[i];
                languageButtons[i].OnClick += () => MultiLanguageSetting.Instance.SetLanguage(language);
            }
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        prestigeButton.IsEnabled = FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress) >= FormulaSettings.Instance.gameVars.prestigeLevelRequirement;
    }

    private void OpenEntry(Entry entry)
    {
        if (entry.popUp == null)
        {
            return;
        }
        LastOpenedPopUp = entry.popUp;
        entry.popUp.ShowPopUp();
    }
}
