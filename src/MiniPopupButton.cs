/*
 * A sprite button that carries the text and placement settings for a mini popup and registers
 * itself with a MiniPopupController. Init(controller) stores the controller and then runs the
 * once-only Init. With useSelfLocalize set, that Init fetches the title and description from the
 * language sheet by id.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MiniPopupButton : SpriteButton
{
	public bool IsMyPopupEnabled { get; set; }

	public void Init(MiniPopupController controller)
	{
		this.miniPopupController = controller;
		this.Init();
	}

	/// <summary>
	/// Runs once only. A later Init(controller) still replaces the controller field, but it does
	/// not register the button with the new controller.
	/// </summary>
	public void Init()
	{
		if (this.isInit)
		{
			return;
		}
		if (this.miniPopupController != null)
		{
			this.miniPopupController.RegisterPopupButton(this);
		}
		if (this.useSelfLocalize)
		{
			this.LocalizeText();
		}
		this.IsMyPopupEnabled = true;
		this.isInit = true;
	}

	private void LocalizeText()
	{
		this.popupTitle = Evmevan.Language.Get(this.titleId, this.sheet);
		this.popupDesc = Evmevan.Language.Get(this.descId, this.sheet);
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Keeps values saved under the earlier field name.
	/// </summary>
	[FormerlySerializedAs("miniPopupTypes")]
	public MiniPopup.PopupTypes miniPopupType;

	public MiniPopupController miniPopupController;

	private bool isInit;

	/// <summary>
	/// Filled by LocalizeText when useSelfLocalize is set, and hidden from the inspector.
	/// </summary>
	[HideInInspector]
	public string popupTitle;

	[HideInInspector]
	public string popupDesc;

	public bool useSelfLocalize;

	[Header("Localization for popup")]
	public string sheet;

	public string titleId;

	public string descId;

	public string customMiniPopupPool;

	public float offsetY = 150f;

	public bool isBingoActive = true;

	public MiniPopupButton.BingoRuneState bingoRuneState = MiniPopupButton.BingoRuneState.ACTIVE;

	public enum BingoRuneState
	{
		INACTIVE,
		ACTIVE,
		BOOSTEDACTIVE
	}
}
