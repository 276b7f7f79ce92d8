using System.Text;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Texts of the loaded language table (GameData.Textdata) and the small formats the screens
	/// build around values: "a/b", "a -> b", "a +b", "a%", coloured amounts and short times.
	/// </summary>
	public static class TextHelper
	{
		private const string MONEY_COLOR = "[FFD700]";
		private const string JUICE_COLOR = "[FF66FF]";
		private const string END_COLOR = "[-]";

		private static readonly int[] TIME_UNIT_SECONDS = { 24 * 60 * 60, 60 * 60, 60, 1 };
		private static readonly string[] TIME_UNIT_NAMES = { "d", "h", "m", "s" };

		/// <summary>
		/// The text with this id; an id the table lacks gives the table's not-found text.
		/// </summary>
		public static string GetText(int pId)
		{
			return GameData.Instance.Textdata.GetTextEntry(pId).Text;
		}

		/// <summary>
		/// The two texts joined by a space, e.g. a title made of two words.
		/// </summary>
		public static string GetText(int pId, int pNextId)
		{
			return GetText(pId) + " " + GetText(pNextId);
		}

		/// <summary>
		/// The text with this id used as the format for pArgs ({0}, {1}, ...).
		/// </summary>
		public static string GetFormatedText(int pId, params object[] pArgs)
		{
			return string.Format(GetText(pId), pArgs);
		}

		/// <summary>
		/// "a/b", e.g. a count out of a maximum.
		/// </summary>
		public static string GetDividedText(object pValue, object pMax)
		{
			return pValue + "/" + pMax;
		}

		/// <summary>
		/// "a -> b", a value and what it becomes.
		/// </summary>
		public static string GetNextTextArrow(object pCurrent, object pNext)
		{
			return pCurrent + " -> " + pNext;
		}

		/// <summary>
		/// "a +b", a value and what the next level adds to it.
		/// </summary>
		public static string GetNextTextAdd(object pCurrent, object pAdded)
		{
			return pCurrent + " +" + pAdded;
		}

		public static string AddPercentSign(object pValue)
		{
			return pValue + "%";
		}

		/// <summary>
		/// The value in the gold colour.
		/// </summary>
		public static string addMoneyColorFormat(object pValue)
		{
			return MONEY_COLOR + pValue + END_COLOR;
		}

		/// <summary>
		/// The value in the mana colour.
		/// </summary>
		public static string addJuiceColorFormat(object pValue)
		{
			return JUICE_COLOR + pValue + END_COLOR;
		}

		/// <summary>
		/// A duration in seconds as days, hours, minutes and seconds ("1d 2h 5m 9s"), starting at
		/// the largest unit that is not zero and showing at most pLength units; 0 gives "0s".
		/// </summary>
		public static string FormateTimeTrim(int pTime, int pLength)
		{
			StringBuilder aText = new StringBuilder();
			int aRest = pTime < 0 ? 0 : pTime;
			int aShown = 0;
			for (int i = 0; i < TIME_UNIT_SECONDS.Length && aShown < pLength; i++)
			{
				int aCount = aRest / TIME_UNIT_SECONDS[i];
				aRest -= aCount * TIME_UNIT_SECONDS[i];
				if (aShown == 0 && aCount == 0 && i < TIME_UNIT_SECONDS.Length - 1)
				{
					continue;
				}
				if (aShown > 0)
				{
					aText.Append(' ');
				}
				aText.Append(aCount).Append(TIME_UNIT_NAMES[i]);
				aShown++;
			}
			return aText.ToString();
		}
	}
}
