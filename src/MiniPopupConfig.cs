/*
 * Holds three color sets for a mini popup (active, inactive and boosted active), each applied by
 * MiniPopup.SetColorBasedOnConfig to title, description, background and arrow.
 */
using System;
using UnityEngine;

public class MiniPopupConfig : MonoBehaviour
{
	public MiniPopupConfig.ColorConfig activeConfig;

	public MiniPopupConfig.ColorConfig inactiveConfig;

	public MiniPopupConfig.ColorConfig activeBoostedConfig;

	[Serializable]
	public class ColorConfig
	{
		public Color titleColor;

		public Color descColor;

		public Color numberColor;

		public Color backgroundColor;
	}
}
