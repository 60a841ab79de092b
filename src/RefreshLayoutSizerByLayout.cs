/*
 * Keeps a container sizer in step with a layout by refreshing it once on Start and again on every
 * reshape of that layout.
 */
using UnityEngine;

public class RefreshLayoutSizerByLayout : MonoBehaviour {

	public tk2dUILayoutContainerSizer layoutSizer;
	public tk2dUILayout uiLayout;

	private void Start() {

		ResetSizer();

		uiLayout.OnReshape += LayoutReshapeHandler;
	}

	private void LayoutReshapeHandler(Vector3 arg1, Vector3 arg2) {
		ResetSizer();
	}

	public void ResetSizer() {

		layoutSizer.Refresh();
	}
}
