/*
 * Stretches the items of a horizontal container sizer to split a layout's width, then refreshes
 * the sizer. This runs on Start and on every reshape of that layout, and vertical sizers are left
 * unchanged.
 */
using UnityEngine;

public class ResizeLayoutSizerItemsByLayout : MonoBehaviour {

	public tk2dUILayoutContainerSizer layoutSizer;
	public tk2dUILayout uiLayout;

	void Start() {

		this.ResizeItems();

		uiLayout.OnReshape += this.LayoutReshapeHandler;
	}

	private void ResizeItems() {

		if (this.layoutSizer.horizontal) {

			Vector3 size = this.uiLayout.bMax - this.uiLayout.bMin;

			int itemCount = this.layoutSizer.ItemCount;

			float spacing = this.layoutSizer.spacing;

			float totalSpacing = spacing * itemCount;

			float fullWidth = size.x - totalSpacing;

			// Example: width 300, 3 items and spacing 10 give (300 - 30) / 3 = 90 per item.
			float x = fullWidth/itemCount;

			foreach (tk2dUILayoutItem layoutItem in this.layoutSizer.layoutItems) {

				Vector3 layoutMax = layoutItem.layout.bMax;

				layoutMax.x = x;

				Vector3 newSize = layoutMax - layoutItem.layout.bMax;

				layoutItem.layout.Reshape(Vector3.zero, newSize, true);
			}

			this.ResetSizer();
		}
	}

	private void LayoutReshapeHandler(Vector3 arg1, Vector3 arg2) {
		this.ResizeItems();
		this.ResetSizer();
	}

	public void ResetSizer() {
		this.layoutSizer.Refresh();
	}
}
