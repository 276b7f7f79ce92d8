/*
 * Measures milliseconds between successive calls via Environment.TickCount and flags gaps above a
 * threshold, with LogTime also writing such gaps to the Unity console; both methods share and
 * advance the same last-tick field.
 */
using System;
using UnityEngine;

namespace JALVEDOR
{    
	public class DebugExecutionTime
	{
	    public static readonly DebugExecutionTime Default = new DebugExecutionTime();

	    /// <summary>
	    /// Starts at zero, so the first call's difference is the whole TickCount.
	    /// </summary>
	    private int lastTimeInMillisecs;
        private int lastRecordedTimeDifference;

		public int LastRecordedDifference
		{
			get { return lastRecordedTimeDifference; }
		}

	    public int DifferenceCheck
	    {
	        get;
	        private set;
	    }
        
		public DebugExecutionTime(int pMillisecDiff = 2)
		{
			DifferenceCheck = pMillisecDiff;
			lastRecordedTimeDifference = 0;
		}

		public bool CheckTime()
		{
            int lNow = Environment.TickCount;
			lastRecordedTimeDifference = lNow - lastTimeInMillisecs;
            lastTimeInMillisecs = lNow;
			// Strictly greater: with the default 2, a 2 ms gap returns false and 3 ms returns
			// true.
			return lastRecordedTimeDifference > DifferenceCheck;
		}

		public bool LogTime(string pMessage)
		{
			bool lLog = false;
			
            int lNow = Environment.TickCount;
       		lastRecordedTimeDifference = lNow - lastTimeInMillisecs;
			if (lastRecordedTimeDifference > DifferenceCheck)
			{
				Debug.Log(pMessage + " Time difference = " + lastRecordedTimeDifference);
				lLog = true;
			}
			
            lastTimeInMillisecs = lNow;
			return lLog;
		}
    }
}
