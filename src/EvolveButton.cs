/*
 * Evolve button that shows either one enabled label or a pair of disabled labels whenever its
 * enabled state is set. It fills the disabled pair with localized text for three cases: evolve
 * level, unlock level or max evolution. The update methods only write text; which labels are
 * visible follows IsEnabled.
 */
using Evmevan;

public class EvolveButton : ToggleSpriteButton
{
	public tk2dTextMesh enabledText;

	public tk2dTextMesh disabledText1;

	public tk2dTextMesh disabledText2;

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			// The base setter runs first, then exactly one label set is shown.
			base.IsEnabled = value;
			if (value)
			{
				enabledText.gameObject.SetActive(true);
				disabledText1.gameObject.SetActive(false);
				disabledText2.gameObject.SetActive(false);
			}
			else
			{
				enabledText.gameObject.SetActive(false);
				disabledText1.gameObject.SetActive(true);
				disabledText2.gameObject.SetActive(true);
			}
		}
	}

	public void UpdateEvolveLevelText(int evolveLevel)
	{
		disabledText1.SetText(Language.Get("ui_text_evolve", "Game"), true);
		// The level fills the localized format's placeholder; for example, 3 yields that string
		// with 3 inserted.
		disabledText2.SetText(string.Format(Language.Get("ui_textformat_evolvelevel", "Game"), evolveLevel), true);
	}

	public void UpdateUnlockLevelText(int unlockLevel)
	{
		disabledText1.SetText(Language.Get("ui_textformat_unlockbyprogress_line1", "Game"), true);
		disabledText2.SetText(string.Format(Language.Get("ui_textformat_unlockbyprogress_line2", "Game"), unlockLevel), true);
	}

	public void UpdateMaxEvolutionText()
	{
		disabledText1.SetText(Language.Get("ui_textformat_evolvemax_line1", "Game"), true);
		disabledText2.SetText(Language.Get("ui_textformat_evolvemax_line2", "Game"), true);
	}
}
