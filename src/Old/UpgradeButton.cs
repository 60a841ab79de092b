    /*
     * Drives an upgrade button whose cost background greys out together with the button, and whose
     * gold cost, second text line and upgrade-or-unlock label are set, shown or hidden by callers.
     * The Update methods skip a missing target, while the Show and Hide methods expect every text
     * and sprite they use to be assigned.
     */
    using UnityEngine;
    using UnityEngine.Serialization;

    public class UpgradeButton : ToggleSpriteButton
    {
        public override bool IsEnabled
        {
            get { return base.IsEnabled; }
            // Runs the chain of SpriteButton state, then the button's own toggle sprite, then the
            // cost background, so all three agree.
            set
            {
                base.IsEnabled = value;
                if (this.costBackgroundSprite != null)
                    this.costBackgroundSprite.IsEnabled = value;
            }
        }

        public ToggleSprite costBackgroundSprite;

        public tk2dTextMesh goldText;
        /// <summary>
        /// Keeps values that were serialized under the field's previous name.
        /// </summary>
        [FormerlySerializedAs("damageText")]
        public tk2dTextMesh buttonText2;

        public IconText goldIconText;
        public tk2dTextMesh upgradeText;
        public tk2dTextMesh unlockText;

        public int upgradeLevels;

        /// <summary>
        /// Writes the cost into goldIconText, whereas HideCostText and ShowCostText switch
        /// goldText, so both need to be wired up.
        /// </summary>
        public void UpdateGoldText(BigNumber gold)
        {
            if (this.goldIconText != null)
				this.goldIconText.SetText(gold.ToGameDisplayString());
        }

        public void UpdateButtonText2(string text)
        {
            if (this.buttonText2 != null)
				Tk2dExtensions.SetText(this.buttonText2, text);
			
        }

        public void ShowUpgradeText()
        {
            this.upgradeText.gameObject.SetActive(true);
            this.unlockText.gameObject.SetActive(false);
        }

        public void ShowUnlockText()
        {
            this.upgradeText.gameObject.SetActive(false);
            this.unlockText.gameObject.SetActive(true);
        }

        public void HideButtonText2()
        {
            this.buttonText2.gameObject.SetActive(false);
        }

        public void ShowButtonText2()
        {
            this.buttonText2.gameObject.SetActive(true);
        }

        public void HideCostText()
        {
            this.goldText.gameObject.SetActive(false);
        }

        public void ShowCostText()
        {
            this.goldText.gameObject.SetActive(true);
        }

        public void ShowCostBackground()
        {
            this.costBackgroundSprite.gameObject.SetActive(true);
        }

        public void HideCostBackground()
        {
            this.costBackgroundSprite.gameObject.SetActive(false);
        }
    }
