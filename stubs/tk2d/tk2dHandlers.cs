// Stand-in for 2D Toolkit (tk2d): keeps the event handlers of tk2d components outside their fields.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Event handlers per component instance. Unity never copies event subscribers when it
/// instantiates an object, but the headless Instantiate copies every field of a stand-in type, so
/// handlers live here, keyed by the component, where a clone starts with none.
/// </summary>
internal static class tk2dHandlers
{
	static readonly ConditionalWeakTable<object, Dictionary<string, Delegate>> table = new ConditionalWeakTable<object, Dictionary<string, Delegate>>();

	public static T Get<T>(object owner, string name) where T : Delegate
	{
		Dictionary<string, Delegate> map;
		Delegate d;
		return table.TryGetValue(owner, out map) && map.TryGetValue(name, out d) ? (T)d : null;
	}

	public static void Set(object owner, string name, Delegate value)
	{
		table.GetOrCreateValue(owner)[name] = value;
	}

	public static void Add(object owner, string name, Delegate value)
	{
		Set(owner, name, Delegate.Combine(Get<Delegate>(owner, name), value));
	}

	public static void Remove(object owner, string name, Delegate value)
	{
		Set(owner, name, Delegate.Remove(Get<Delegate>(owner, name), value));
	}
}
