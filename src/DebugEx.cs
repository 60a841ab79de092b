/*
 * Logging helpers with the shape of UnityEngine.Debug calls. Every overload has an empty body, so
 * calls write nothing. Callers still evaluate their arguments, including building params arrays
 * and any string work done before the call.
 */
using UnityEngine;

public static class DebugEx
{
	public static void EditorLog(object message)
	{
	}

	public static void EditorLog(object message, Object context)
	{
	}

	public static void EditorLogFormat(string format, params object[] args)
	{
	}

	public static void EditorLogFormat(Object context, string format, params object[] args)
	{
	}

	public static void EditorLogWarning(object message)
	{
	}

	public static void EditorLogWarning(object message, Object context)
	{
	}

	public static void EditorLogWarningFormat(string format, params object[] args)
	{
	}

	public static void EditorLogWarningFormat(Object context, string format, params object[] args)
	{
	}

	public static void EditorLogError(object message)
	{
	}

	public static void EditorLogError(object message, Object context)
	{
	}

	public static void EditorLogErrorFormat(string format, params object[] args)
	{
	}

	public static void EditorLogErrorFormat(Object context, string format, params object[] args)
	{
	}
}
