/*
 * Groups three public string constants that hold fully qualified Java class names for Android
 * interop.
 */
using UnityEngine;

namespace Evmevan.GPG.Android{
public class GPGUtils
{
	public const string GPGClassName = "com.evmevan.gpglib.GPGLib";
	public const string GPGListenerClassName = "com.evmevan.gpglib.IGPGLibListener";
	public const string UnityActivityClassName = "com.unity3d.player.UnityPlayer";
}
}
