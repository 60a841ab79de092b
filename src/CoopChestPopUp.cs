/*
 * Lets the player open co-op reward chests one at a time and shows the three creature parts each
 * chest yields. The field chestCount is a display count: it is loaded from the stored unopened
 * count when the popup is shown, drops by one per opening, and rises by one as each purchase
 * particle reaches the alert badge. OpenChest awards the parts, deducts the chest and saves, then
 * plays the open effect. Its callback enables Next, whose handler shrinks the parts into the chest
 * and turns the chest button back on. The virtual methods let a subclass change the chest source,
 * part rolls, deduction, shop items and description.
 */
using UnityEngine;
using DG.Tweening;

public class CoopChestPopUp : PopUp
{
	public SpriteButton chestButton;
	public tk2dBaseSprite chestButtonSprite;
	public GameObject chestButtonGlowObject;
	public tk2dBaseSprite chestButtonGlowSprite;
	public AlphaLoopTween chestButtonGlowLoopTween;
	public Collider chestButtonCollider;
	public tk2dTextMesh descriptionText;
	public tk2dUIItem nextUiItem;
	public ChestCustomCreaturePartUI[] chestCustomCreatureParts;
	public GameObject chestAlertObject;
	public tk2dTextMesh chestAlertText;
	public ChestIAPItem[] chestIAPItemList;
	public OpenChestEffect openChestEffect;
	public Collider openChestBlockCollider;
	public tk2dTextMesh setCompleteText;

	/// <summary>
	/// Each particle's launch force is 1300 plus a random offset within ±400, so it lies between
	/// 900 and 1700.
	/// </summary>
	protected float explosionForce = 1300f;
	protected float explosionForceVariance = 400f;

	/// <summary>
	/// Launch directions are spread within 60 degrees either side of straight up, rotating about
	/// the z axis.
	/// </summary>
	protected float startAngle = -60f;
	protected float endAngle = 60f;

	/// <summary>
	/// Blocks a second OpenChest while the effect plays; it is cleared in the effect's completion
	/// callback.
	/// </summary>
	private bool isOpeningChest = false;

	protected int chestCount = 0;

	/// <summary>
	/// Stops a repeated Next click from starting another sequence before the running one completes.
	/// </summary>
	private bool isDoingNextClickStuff = false;

	public override bool Init ()
	{
		if (base.Init ())
		{
			chestButton.OnClick += ChestButtonClickHandler;
			nextUiItem.OnClick += NextUiItemClickHandler;

			InitChestIAPItems();

			return true;
		}

		return false;
	}

	protected virtual void ChestPurchasedHandler (ChestIAPItem chestIAPItem, ShopItem chestShopItem)
	{
		ObjectPool pool = ObjectPoolManager.Instance.GetPool( "ChestParticle");

		var itemData = chestShopItem.GetItemData();
		// This local shadows the field and only sets how many particles fly; the field rises one
		// at a time in Particle_OnTargetReached. A bundle with Chest entries of 5 and 3 launches 8
		// particles.
		var chestCount = 0;
		for (int i = 0; i < itemData.Length; i++) 
		{
			if (itemData[i].itemType == ShopItem.ItemType.Chest) 
			{
				chestCount += (int)itemData[i].quantity;
			}
		}

		for (int i = 0; i < chestCount; i++)
		{
			GameObject particleObject = pool.RequestObject();

			ExplosionParticle explosionParticle = particleObject.GetComponent<ExplosionParticle>();
			explosionParticle.transform.position = chestIAPItem.thumbnailSprite.transform.position;
			explosionParticle.SetTarget( chestAlertObject.transform );
			Quaternion spreadRotation = Quaternion.AngleAxis(Random.Range( startAngle , endAngle ), Vector3.forward);
			Vector3 explosionDirection = spreadRotation * Vector3.up;

			explosionParticle.SetExplosion( explosionDirection, explosionForce + Random.Range( - explosionForceVariance, explosionForceVariance ));
			explosionParticle.OnTargetReached += Particle_OnTargetReached;

			// startTime gives the number of full turns (1 to 3), and the spin lasts half to all of
			// that many seconds. With startTime 2, the particle turns 720 degrees over 1 to 2
			// seconds, in the direction RandomEx.Sign picks.
			float startTime = Random.Range(1f, 3f);
			float time = startTime * Random.Range(0.5f, 1f);
			explosionParticle.transform.DOLocalRotate(new Vector3(0f, 0f, 360f * startTime * RandomEx.Sign()), time, RotateMode.FastBeyond360).SetEase(Ease.OutQuad);

			particleObject.SetActive( true );
		}
	}

	protected void Particle_OnTargetReached (ExplosionParticle particle)
	{
		// Pooled particles are handed out again and subscribed again on each request, so the
		// handler is removed here to keep it from firing twice.
		particle.OnTargetReached -= Particle_OnTargetReached;

		chestCount ++;
		UpdateChestButton();
		UpdateDescriptionText();

		// The punch runs only when no tween is active on the badge, so quick arrivals do not stack
		// punches.
		if (!DOTween.IsTweening(chestAlertObject.transform))
			chestAlertObject.transform.DOPunchScale(Vector3.one * .5f, .5f, 10, 0);
	}

	private void NextUiItemClickHandler()
	{
		if(!isDoingNextClickStuff) {
			isDoingNextClickStuff = true;
			if(setCompleteText != null)
				setCompleteText.gameObject.SetActiveWithCheck(false);

			UpdateChestButton();

			// The chest sprite starts at zero scale so the appended tween can grow it back once
			// the parts have flown in.
			chestButtonSprite.transform.localScale = Vector3.zero;

			var sequence = DOTween.Sequence();

			// Every part tween is inserted at time 0, so all parts shrink and fly to the chest
			// together over 0.3 s. Append then starts the chest's growth after them, and Join
			// fades the glow in alongside that growth.
			for (int i = 0; i < chestCustomCreatureParts.Length; i++) 
			{
				ChestCustomCreaturePartUI chestCustomCreaturePartUI = chestCustomCreatureParts[i];

				sequence.Insert(
					0,
					chestCustomCreaturePartUI.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InQuad)
				);

				sequence.Insert(
					0,
					chestCustomCreaturePartUI.transform.DOLocalMove(chestButton.transform.localPosition, 0.3f).SetEase(Ease.InQuad)
				);
			}

			sequence.Append(
				chestButtonSprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InQuad)
			);
			sequence.Join(DOTweenUtils.DOToAlpha(chestButtonGlowSprite, chestButtonGlowLoopTween.minAlpha, 0.2f).SetEase(Ease.InQuad).OnComplete(
				() =>
				{
					chestButtonGlowLoopTween.StartTween();
				}
			));

			sequence.OnComplete(
				() =>
				{
					// Scale goes back to one so the parts appear full size the next time a chest
					// is opened.
					for (int i = 0; i < chestCustomCreatureParts.Length; i++) 
					{
						chestCustomCreatureParts[i].gameObject.SetActiveWithCheck(false);
						chestCustomCreatureParts[i].transform.localScale = Vector3.one;
					}
					UpdateDescriptionText();
					chestButtonCollider.enabled = true;
					nextUiItem.enabled = false;

					isDoingNextClickStuff = false;
				}
			);
		}
	}

	private void ChestButtonClickHandler ()
	{
		OpenChest();
	}

	protected override void PrepareBeforeShowPopUp ()
	{
		base.PrepareBeforeShowPopUp ();

		chestCount = GetUnopenedChestCount();

		UpdateChestButton();
		UpdateDescriptionText();

		for (int i = 0; i < chestCustomCreatureParts.Length; i++) 
		{
			chestCustomCreatureParts[i].gameObject.SetActiveWithCheck(false);
		}

		if(setCompleteText != null)
			setCompleteText.gameObject.SetActiveWithCheck(false);

		chestButtonCollider.enabled = true;
		nextUiItem.enabled = false;
		openChestBlockCollider.enabled = false;
	}

	private void OpenChest()
	{
		// The local count and the stored count must both be positive.
		if (!isOpeningChest && chestCount > 0 && GetUnopenedChestCount() > 0) 
		{
			isOpeningChest = true;

			// The block collider and the disabled back button keep input out while the effect
			// plays; the callback restores both.
			openChestBlockCollider.enabled = true;
			UIManager.Instance.IsBackButtonEnabled = false;

			if(setCompleteText != null)
				setCompleteText.gameObject.SetActiveWithCheck(false);

			// Resetting before GiveChestParts means ThisChestNewSetCount counts only the sets this
			// chest completes.
			CustomCreatureManager.Instance.ResetThisChestNewSetCount();

			GiveChestParts();

			// The deduction and the save happen before the animation starts.
			DeductChest();
			chestCount -= 1;

			GameManager.Instance.SaveGame( true );

			chestButton.IsEnabled = false;
			chestButtonCollider.enabled = false;

			chestAlertObject.SetActiveWithCheck(false);

			descriptionText.SetText(string.Empty, true);

			openChestEffect.PlayEffect(
				delegate
				{
					if(setCompleteText != null)
					{
						// A collection-complete message is shown only when this chest completed at
						// least one set.
						var newSetCount = CustomCreatureManager.Instance.ThisChestNewSetCount;					
						if(newSetCount > 0) {
							setCompleteText.SetText( string.Format( Evmevan.Language.Get("ui_text_collection_complete","Game"), newSetCount ), true);
							setCompleteText.gameObject.SetActive(true);
						}
					}

					descriptionText.SetLanguageText("ui_popup_coopchest_text_next", "Game");

					nextUiItem.enabled = true;

					openChestBlockCollider.enabled = false;

					UIManager.Instance.IsBackButtonEnabled = true;

					isOpeningChest = false;
				}, null
			);
		}
	}

	protected void UpdateChestButton()
	{
		if (chestCount > 0) 
		{
			chestButton.IsEnabled = true;
			chestButtonSprite.SetAlpha( 1f );
			chestButtonGlowObject.SetActiveWithCheck(true);
		}
		else 
		{
			chestButton.IsEnabled = false;
			// An empty chest button is dimmed to 40% alpha and loses its glow.
			chestButtonSprite.SetAlpha( 0.4f );
			chestButtonGlowObject.SetActiveWithCheck(false);
		}

		UpdateChestAlert();
	}

	protected virtual void UpdateDescriptionText()
	{
		if (chestCount > 0) 
		{
			descriptionText.SetLanguageText("ui_popup_coopchest_text_open", "Game");
		}
		else 
		{
			descriptionText.SetLanguageText("ui_popup_coopchest_text_empty", "Game");
		}
	}

	protected void UpdateChestAlert()
	{
		if (chestCount > 0) 
		{
			chestAlertText.SetText(chestCount.ToString(), true);
			chestAlertObject.gameObject.SetActiveWithCheck(true);
		}
		else 
		{
			chestAlertObject.gameObject.SetActiveWithCheck(false);
		}
	}

	protected virtual int GetUnopenedChestCount ()
	{
		return CoopManager.Instance.UnopenedChests;
	}

	protected virtual void GiveChestParts ()
	{
		// Three parts are rolled, one for each of the first three UI slots. The drop weights are
		// reset before any roll that finds the drop set empty.
		for (int i = 0; i < 3; i++) 
		{
			if(CustomCreatureManager.Instance.IsDropSetEmpty)
				CustomCreatureManager.Instance.ResetCustomCreaturePartWeights();

			var settings = CustomCreatureManager.Instance.GetRandomCustomCreaturePartSettings( CustomCreatureManager.Instance.CurrentLegendaryWeight, CustomCreatureManager.Instance.CurrentRareWeight, CustomCreatureManager.Instance.CurrentCommonWeight );

			CustomCreatureManager.Instance.AcquireNewPart( settings, true );

			chestCustomCreatureParts[i].UpdateItem( settings );
		}
	}

	protected virtual void DeductChest ()
	{
		CoopManager.Instance.AddChest( -1 );
	}

	protected virtual void InitChestIAPItems ()
	{
		// Shop items are paired with UI slots by index; shop items beyond the array's length get
		// no slot.
		for (int i = 0; i < ShopManager.Instance.ChestItems.Count; i++)
		{
			if(chestIAPItemList.HasIndex( i ) )
			{
				chestIAPItemList[i].Init();
				chestIAPItemList[i].AssignShopItem( ShopManager.Instance.ChestItems[i] );
				chestIAPItemList[i].OnChestPurchased += ChestPurchasedHandler;
			}
		}
	}

	/// <summary>
	/// These empty overrides stop the base behaviour for these calls from running.
	/// </summary>
	public override void SendToBack ()
	{
	}

	public override void BringToFront ()
	{
	}
}
