/// <summary>
/// Buy button for artifacts. Its price comes from FormulaCalculations applied to the current
/// artifact count. The button stays enabled only while displayed relics cover the next price, and
/// this is rechecked on start, whenever displayed relics change, and after each cost update. A
/// price of zero or less keeps it enabled. A click deducts both relic totals before buying. If no
/// artifact comes back, both totals are refunded. Otherwise the new artifact is shown, the cost
/// refreshes and the game saves.
/// </summary>
public class BuyArtifactButton : BuyButton
{
	protected override void Start()
	{
		OnClickUIItem += ButtonClickedHandler;
		PlayerSystem.Instance.OnDisplayedRelicsUpdated += PlayerRelicsUpdatedHandler;
		CheckNextArtifactCost();
	}

	public void UpdateArtifactCost()
	{
		int artifactCost = FormulaCalculations.CalculateBuyArtifactCost(ArtifactManager.Instance.ArtifactsCount);
		UpdateCostText((BigNumber)artifactCost, false);

		if (artifactCost > 0)
		{
			costBackgroundToggleSprite.gameObject.SetActive(true);
			buttonText1.gameObject.SetActive(true);
			zeroCostText.gameObject.SetActive(false);
			GetUIItem().enabled = true;
		}
		else
		{
			costBackgroundToggleSprite.gameObject.SetActive(false);
			buttonText1.gameObject.SetActive(false);
			zeroCostText.gameObject.SetActive(true);
			// At zero or negative cost the UI item stops taking clicks while the zero-cost text
			// shows. CheckNextArtifactCost below still sets IsEnabled to true in this case.
			GetUIItem().enabled = false;
		}
		CheckNextArtifactCost();
	}

	private void ButtonClickedHandler(tk2dUIItem uiItem)
	{
		int artifactCost = FormulaCalculations.CalculateBuyArtifactCost(ArtifactManager.Instance.ArtifactsCount);
		// A purchase needs a positive cost, and both the displayed and the actual relic totals
		// must cover it. For example, a cost of 5 with 10 displayed relics and 3 actual relics is
		// refused.
		if (artifactCost > 0 && PlayerSystem.Instance.DisplayedRelics >= artifactCost && (BigNumber)PlayerSystem.Instance.Relics >= artifactCost)
		{
			PlayerSystem.Instance.AddRelics(-artifactCost);
			PlayerSystem.Instance.AddDisplayedRelics(-artifactCost);

			Artifact artifact = ArtifactManager.Instance.BuyArtifact(artifactCost);
			if (artifact != null)
			{
				UIManager.Instance.ShowNewArtifact(artifact);
				UpdateArtifactCost();
				GameManager.Instance.SaveGame(true);
			}
			else
			{
				// BuyArtifact returned null, so both deductions above are undone, leaving the
				// totals where they were before the click.
				PlayerSystem.Instance.AddRelics(artifactCost);
				PlayerSystem.Instance.AddDisplayedRelics(artifactCost);
			}
		}
	}

	private void PlayerRelicsUpdatedHandler()
	{
		CheckNextArtifactCost();
	}

	private void CheckNextArtifactCost()
	{
		int nextArtifactCost = FormulaCalculations.CalculateBuyArtifactCost(ArtifactManager.Instance.ArtifactsCount);
		if(nextArtifactCost > 0)
		{
			if (PlayerSystem.Instance.DisplayedRelics >= nextArtifactCost)
			{
				IsEnabled = true;
			}
			else
			{
				IsEnabled = false;
			}
		}
		else
		{
			IsEnabled = true;
		}
	}
}
