/*
 * A single mini popup made of a sliced background, an arrow sprite and title and description text.
 * On Awake, Init measures the background and arrow to find the popup's size, the vertical gap
 * between target and popup (PointerDis) and the arrow's resting local position, but only when
 * isAutoAdjust is set. RelocatePopup then moves the popup above a target point, or below it for
 * INVERTED. It recomputes the world-space borders from the new position and moves or flips the
 * arrow toward a given point. Borders are computed only for a MiddleCenter-anchored background;
 * for any other anchor a warning is logged and the old values stay.
 */
using UnityEngine;

public class MiniPopup : MonoBehaviour
{
	/// <summary>
	/// Subscribes the controller's CloseAllPopup to the close button at most once, since the flag
	/// blocks duplicate subscriptions. When closePopupButton is null the flag stays false, so a
	/// later call can still wire it.
	/// </summary>
	public void InitClosePopupButton(MiniPopupController controller)
	{
		if (this.hasInitClosePopupButton)
		{
			return;
		}
		if (this.closePopupButton != null)
		{
			this.closePopupButton.OnClick += controller.CloseAllPopup;
			this.hasInitClosePopupButton = true;
		}
	}

	/// <summary>
	/// The setter activates or deactivates the GameObject and records the value. The getter returns
	/// only that recorded value, so activation changes made directly on the GameObject are not
	/// reflected here.
	/// </summary>
	public bool IsEnabled
	{
		get
		{
			return this._isEnabled;
		}
		set
		{
			base.gameObject.SetActiveWithCheck(value);
			this._isEnabled = value;
		}
	}

	public Vector2 Dimensions { get; private set; }

	public float Left { get; private set; }

	public float Right { get; private set; }

	public float Top { get; private set; }

	public float Bottom { get; private set; }

	public Vector3 InitialArrowLocalPos { get; private set; }

	public float PointerDis { get; private set; }

	public void SetTitle(string text)
	{
		this.popupTitle.SetText(text, true);
	}

	public void SetDesc(string text)
	{
		this.popupDesc.SetText(text, true);
	}

	/// <summary>
	/// Only the arrow's world X follows pos; its y and z are ignored. The arrow is flipped and its
	/// local Y mirrored only when it switches between NORMAL and INVERTED, so repeated calls with
	/// the same type leave it alone. INDEPENTDENT falls to the default branch and only logs a
	/// warning.
	/// </summary>
	public void SetArrowPos(Vector3 pos, MiniPopup.PopupTypes popupType = MiniPopup.PopupTypes.NORMAL)
	{
		switch (popupType)
		{
		case MiniPopup.PopupTypes.NORMAL:
			this.arrow.transform.SetPositionX(pos.x);
			if (this.arrow.FlipY)
			{
				this.arrow.FlipY = false;
				this.arrow.transform.SetLocalPositionY(this.InitialArrowLocalPos.y);
			}
			break;
		case MiniPopup.PopupTypes.INVERTED:
			this.arrow.transform.SetPositionX(pos.x);
			if (!this.arrow.FlipY)
			{
				this.arrow.FlipY = true;
				this.arrow.transform.SetLocalPositionY(-this.InitialArrowLocalPos.y);
			}
			break;
		default:
			DebugEx.EditorLogWarningFormat("{0} is not implemented in {1}", new object[]
			{
				popupType,
				"SetArrowPos of " + base.name
			});
			break;
		}
	}

	public void SetPosX(float x)
	{
		base.transform.SetPositionX(x);
	}

	public void SetPosY(float y)
	{
		base.transform.SetPositionY(y);
	}

	public void SePosXY(float x, float y)
	{
		base.transform.SetPositionXY(new Vector2(x, y));
	}

	/// <summary>
	/// Empty hook for subclasses that react to a rune state.
	/// </summary>
	public virtual void UpdateUIBasedOnState(MiniPopupButton.BingoRuneState bingoRuneState)
	{
	}

	/// <summary>
	/// The arrow takes backgroundColor rather than a color of its own, so arrow and background
	/// always match. numberColor is not applied here.
	/// </summary>
	public virtual void SetColorBasedOnConfig(MiniPopupConfig.ColorConfig config)
	{
		this.popupTitle.color = config.titleColor;
		this.popupDesc.color = config.descColor;
		this.background.color = config.backgroundColor;
		this.arrow.color = config.backgroundColor;
	}

	public void RelocatePopup(Vector3 target, Vector3 arrowPos, float offset, MiniPopup.PopupTypes popupType)
	{
		this.InternalRelocatePopup(target, arrowPos, offset, popupType);
	}

	/// <summary>
	/// Example: with PointerDis 149 and offset 30, a NORMAL popup at target y 500 ends at 679, and
	/// an INVERTED one ends at 381. The offset is added in both cases, so a positive offset moves
	/// the popup up either way. Borders are recomputed after the move because they are read from
	/// the current position.
	/// </summary>
	private void InternalRelocatePopup(Vector3 target, Vector3 arrowPos, float offset = 0f, MiniPopup.PopupTypes popupType = MiniPopup.PopupTypes.NORMAL)
	{
		base.transform.position = target;
		float num;
		if (popupType == MiniPopup.PopupTypes.INVERTED)
		{
			num = -this.PointerDis + offset;
		}
		else
		{
			num = this.PointerDis + offset;
		}
		base.transform.SetPositionY(base.transform.position.y + num);
		base.transform.SetLocalPositionZ(-1f);
		this.CalculateBorders();
		this.SetArrowPos(arrowPos, popupType);
	}

	/// <summary>
	/// Example: a 300x200 background, an arrow sprite 40 high and bgInvisibleOffset 9 give
	/// PointerDis = 100 + 40 + 9 = 149 and an arrow local Y of -100 - 20 + 9 = -111. With
	/// isAutoAdjust off, Dimensions, PointerDis and InitialArrowLocalPos stay zero.
	/// </summary>
	protected virtual void Init()
	{
		if (!this.isAutoAdjust)
		{
			return;
		}
		float x = this.background.dimensions.x;
		float y = this.background.dimensions.y;
		this.Dimensions = new Vector2(x, y);
		this.CalculateBorders();
		Vector3 localPosition = this.arrow.transform.localPosition;
		this.PointerDis = y / 2f + this.arrow.CurrentSprite.GetBounds().size.y + this.bgInvisibleOffset;
		this.InitialArrowLocalPos = new Vector3(localPosition.x, -y / 2f - this.arrow.CurrentSprite.GetBounds().size.y / 2f + this.bgInvisibleOffset, localPosition.z);
		this.arrow.transform.SetLocalPositionY(this.InitialArrowLocalPos.y);
	}

	/// <summary>
	/// Top gets the smaller y and Bottom the larger, since Top is y minus half the height.
	/// </summary>
	public void CalculateBorders()
	{
		Vector3 position = base.transform.position;
		tk2dBaseSprite.Anchor anchor = this.background.anchor;
		if (anchor != tk2dBaseSprite.Anchor.MiddleCenter)
		{
			DebugEx.EditorLogWarningFormat("{0} is not implemented in {1}", new object[]
			{
				this.background.anchor,
				"CalculateBorders of " + base.name
			});
			return;
		}
		this.Left = position.x - this.Dimensions.x / 2f;
		this.Right = position.x + this.Dimensions.x / 2f;
		this.Top = position.y - this.Dimensions.y / 2f;
		this.Bottom = position.y + this.Dimensions.y / 2f;
	}

	/// <summary>
	/// Does the same math as CalculateBorders at a given position without moving the popup. It
	/// packs the result as x = left, y = right, z = top, w = bottom. Example: pos (100, 50) with
	/// Dimensions (300, 200) gives (-50, 250, -50, 150). It returns Vector4.zero for an unsupported
	/// anchor.
	/// </summary>
	public Vector4 GetPreCalculatedBorders(Vector3 pos)
	{
		Vector4 result = Vector4.zero;
		tk2dBaseSprite.Anchor anchor = this.background.anchor;
		if (anchor != tk2dBaseSprite.Anchor.MiddleCenter)
		{
			DebugEx.EditorLogWarningFormat("{0} is not implemented in {1}", new object[]
			{
				this.background.anchor,
				"CalculateBorders of " + base.name
			});
			return result;
		}
		result.x = pos.x - this.Dimensions.x / 2f;
		result.y = pos.x + this.Dimensions.x / 2f;
		result.z = pos.y - this.Dimensions.y / 2f;
		result.w = pos.y + this.Dimensions.y / 2f;
		return result;
	}

	/// <summary>
	/// Running Init in Awake means the measurements exist before any Start method.
	/// </summary>
	private void Awake()
	{
		this.Init();
	}

	public tk2dSlicedSprite background;

	/// <summary>
	/// Added to both PointerDis and the arrow's resting Y in Init.
	/// </summary>
	public float bgInvisibleOffset = 9f;

	public tk2dSprite arrow;

	public tk2dTextMesh popupTitle;

	public tk2dTextMesh popupDesc;

	public bool isAutoAdjust = true;

	public float defaultOffsetY;

	public bool hasInitClosePopupButton;

	public tk2dUIItem closePopupButton;

	private bool _isEnabled;

	/// <summary>
	/// InternalRelocatePopup treats INDEPENTDENT like NORMAL when it offsets the popup.
	/// </summary>
	public enum PopupTypes
	{
		NORMAL,
		INVERTED,
		INDEPENTDENT
	}
}
