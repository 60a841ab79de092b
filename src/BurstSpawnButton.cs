/*
 * Greys out the button and hides its spinning particle container while a premium spawn runs, and
 * restores both when the spawn ends. Init must be called to hook these to the EventBugManager
 * events, and Start starts the endless spin.
 */
using UnityEngine;
using DG.Tweening;

public class BurstSpawnButton : SpriteButton
{
	public Transform particleSystemContainer;
	public tk2dSprite buttonSprite;
	public Color disabledColor;


	public void Init()
	{
		EventBugManager.Instance.OnPremiumSpawnBegin += this.Tint;
		EventBugManager.Instance.OnPremiumSpawnEnded += this.UnTint;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		// Each loop turns the container a further -270 degrees in one second. SetRelative makes
		// the turn relative to the current angle, and -1 with Incremental loops forever, so the
		// rotation keeps adding up and never snaps back.
		this.particleSystemContainer.DOLocalRotate(new Vector3(0, 0, -270), 1, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRecyclable(true);
	}

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			base.IsEnabled = value;
		}
	}

	private void Tint()
	{
		buttonSprite.color = disabledColor;
		particleSystemContainer.gameObject.SetActive(false);
		isEnabled = false;
	}

	private void UnTint()
	{
		buttonSprite.color = Color.white;
		particleSystemContainer.gameObject.SetActive(true);
		isEnabled = true;
	}
}
