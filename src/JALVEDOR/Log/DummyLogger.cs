/*
 * Writes messages to the console as the component name, " - ", then every argument, but only when
 * the level shares a bit with the mask; the short overload fills in the default level and
 * component.
 */
using System;
using System.Text;
using JALVEDOR.Log;

namespace JALVEDOR.Log
{
	public class DummyLogger : ILogger
	{
		private StringBuilder stringBuilder;
		private uint messageLevelMask;
		private int defaultLevel = 1;
		private string defaultComponentName;
		
		public DummyLogger(uint pLevelMask = 0xFFFFFFFF, string pDefaultComponentName = null, int pDefaultLevel = 1)
		{
			stringBuilder = new StringBuilder();
			messageLevelMask = pLevelMask;
			defaultLevel = pDefaultLevel;
			
			if (pDefaultComponentName == null)
				pDefaultComponentName = string.Empty;
			
			defaultComponentName = pDefaultComponentName;
		}
		
		public void Log( params string[] pArgs )
		{
			Log(defaultLevel, defaultComponentName, pArgs);
		}

		public void Log(int pLevel, string pComponent, params string[] pArgs)
		{
			// Levels are bit flags: with mask 0x5, level 4 prints and level 2 is dropped.
			if ((pLevel & messageLevelMask) != 0)
			{
				lock (stringBuilder)
				{
					// The one builder is shared, so each message is built under the lock after
					// clearing it.
					stringBuilder.Remove(0, stringBuilder.Length);
					stringBuilder.Append(pComponent);
					stringBuilder.Append(" - ");
					foreach(string message in pArgs)
					{
						stringBuilder.Append(message);
					}
			
					Console.WriteLine(stringBuilder.ToString());
				}
			}
		}
		
		public bool IsLoggable(int pLevel)
		{
			return (pLevel & messageLevelMask) != 0;
		}
	}
}
