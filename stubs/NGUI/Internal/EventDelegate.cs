// Stand-in for NGUI's EventDelegate: a callback held in the event lists of widgets and tweens.
using System.Collections.Generic;

public class EventDelegate
{
	/// <summary>The callback signature.</summary>
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback pCallback)
	{
		callback = pCallback;
	}

	/// <summary>Runs the callback.</summary>
	public void Execute()
	{
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>Runs every delegate of pList; the list may change while it runs.</summary>
	public static void Execute(List<EventDelegate> pList)
	{
		if (pList == null)
		{
			return;
		}
		foreach (EventDelegate aDelegate in pList.ToArray())
		{
			if (aDelegate != null)
			{
				aDelegate.Execute();
			}
		}
	}
}
