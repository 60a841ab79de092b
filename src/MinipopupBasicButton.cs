/*
 * A sprite button that holds mini popup text and placement settings for a
 * BasicMiniPopupController. Unlike MiniPopupButton, it registers its assigned MiniPopup with the
 * controller instead of itself.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MinipopupBasicButton : SpriteButton
{
	public bool IsMyPopupEnabled { get; set; }

	public void Init(BasicMiniPopupController controller)
	{
		this.miniPopupController = controller;
		this.Init();
	}

	/// <summary>
	/// Once-only guard: if no controller is set on the first call, nothing is registered. A later
	/// Init(controller) then returns early without registering, because isInit is already true.
	/// </summary>
	public void Init()
	{
		if (this.isInit)
		{
			return;
		}
		if (this.miniPopupController != null)
		{
			this.miniPopupController.RegisterMinipoup(this.miniPopup);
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

	[Header("Popup Details")]
	[Space(5f)]
	public MiniPopup.PopupTypes miniPopupType;

	public BasicMiniPopupController miniPopupController;

	private bool isInit;

	[HideInInspector]
	public string popupTitle;

	[HideInInspector]
	public string popupDesc;

	public bool useSelfLocalize;

	[Header("Localization for popup")]
	public string sheet;

	public string titleId;

	public string descId;

	public MiniPopup miniPopup;

	public float offsetY = 150f;

	public bool isBingoActive = true;
}
