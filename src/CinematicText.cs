/*
 * A full-width caption bar. On Awake the background is sized to the UI camera's viewport width
 * plus a margin on each side, and the text wraps inside the viewport less the margins. SetText
 * grows the background's height to fit the new text. Text and background alpha can be set or
 * tweened separately.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicText : MonoBehaviour
{
	public Camera uiCamera;

	public tk2dSlicedSprite background;
	public tk2dTextMesh textmesh;
	public float margin = 30f;

	private Transform thisTransform;

	private void Awake()
	{
		thisTransform = transform;

		Vector2 viewportSize = uiCamera.GetViewportSize();

		// For example, a 1080-wide viewport with a margin of 30 gives a background 1140 wide and a
		// text wrap width of 1020.
		background.SetDimensionX(viewportSize.x + 2 * margin);
		textmesh.wordWrapWidth = Mathf.CeilToInt(viewportSize.x - 2 * margin);
		textmesh.Commit();
	}

	public Transform GetTransform()
	{
		return thisTransform;
	}

	public void SetText(string text)
	{
		// The height is measured from the new string before it is set, so the background fits the
		// incoming content with a margin above and below.
		float estimatedYSize = textmesh.GetEstimatedMeshBoundsForString(text).size.y;

		background.SetDimensionY(estimatedYSize + 2 * margin);

		textmesh.SetText(text);
	}

	public void SetTextAlpha(float alpha)
	{
		textmesh.SetAlpha(alpha);
	}

	public void SetBackgroundAlpha(float alpha)
	{
		background.SetAlpha(alpha);
	}

	public Tweener GetTextAlphaTween(float endValue, float duration)
	{
		return textmesh.DOToAlpha(endValue, duration);
	}

	public Tweener GetBackgroundAlphaTween(float endValue, float duration)
	{
		return background.DOToAlpha(endValue, duration);
	}
}
