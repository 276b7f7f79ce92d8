using System.Collections;
using System.Text.Json;

namespace JALVEDOR.SOP
{
	/// <summary>
	/// Decodes the platform's JSON answers: an object becomes a Hashtable, an array an ArrayList,
	/// every number a double, then string, bool and null.
	/// </summary>
	public static class MiniJSON
	{
		/// <summary>
		/// Returns null for text that is not JSON.
		/// </summary>
		public static object jsonDecode(string pJson)
		{
			if (string.IsNullOrEmpty(pJson))
			{
				return null;
			}
			try
			{
				using (JsonDocument aDocument = JsonDocument.Parse(pJson))
				{
					return ToObject(aDocument.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToObject(JsonElement pElement)
		{
			switch (pElement.ValueKind)
			{
			case JsonValueKind.Object:
				Hashtable aTable = new Hashtable();
				foreach (JsonProperty aProperty in pElement.EnumerateObject())
				{
					aTable[aProperty.Name] = ToObject(aProperty.Value);
				}
				return aTable;
			case JsonValueKind.Array:
				ArrayList aList = new ArrayList();
				foreach (JsonElement aItem in pElement.EnumerateArray())
				{
					aList.Add(ToObject(aItem));
				}
				return aList;
			case JsonValueKind.String:
				return pElement.GetString();
			case JsonValueKind.Number:
				return pElement.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
