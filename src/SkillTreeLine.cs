/*
 * Draws a stretched sliced sprite between two skill tree nodes and tints it by their learned
 * state. UpdateLine places it at the start node, points its up axis at the end node and sizes it
 * to their distance; CheckNodesEqual matches a node pair in either order.
 */
using UnityEngine;

public class SkillTreeLine : MonoBehaviour {
	public tk2dSlicedSprite slicedSprite;
	public SkillTreeNodeItem startNode;
	public SkillTreeNodeItem endNode;

	public void UpdateLine () {
		if (startNode == null || endNode == null || slicedSprite == null)
			return;

		Vector3 startPos	= startNode.transform.position;
		Vector3 endPos		= endNode.transform.position;
		Vector3 diff		= endPos - startPos;
		transform.position	= startPos;
		// Maps local up onto the start-to-end vector, so the sprite's Y dimension runs along the
		// line; nodes at (0,0) and (0,3) give no rotation and length 3.
		transform.rotation	= Quaternion.FromToRotation (Vector3.up, diff);
		Tk2dExtensions.SetDimensionY (this.slicedSprite, diff.magnitude);
	}

	public void UpdateLineColor () {
		// Both learned gives white, exactly one learned gives the can-learn color.
		if (startNode.IsLearned && endNode.IsLearned)
			slicedSprite.color = Color.white;
		else if (startNode.IsLearned || endNode.IsLearned)
			slicedSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeCanLearnColor;
		else
			slicedSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeCannotLearnColor;
	}

	public bool CheckNodesEqual(SkillTreeNodeItem node1, SkillTreeNodeItem node2) {
		// Both nodes must match the same nodes!
		if (node1 == startNode && node2 == endNode)
			return true;

		// Or nodes can be swapped around and still match
		if (node2 == startNode && node1 == endNode)
			return true;

		// Otherwise not a match
		return false;
	}

	public void ResetLine () {
		this.slicedSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiSkillTreeCannotLearnColor;
	}
}
