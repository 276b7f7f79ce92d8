/*
 * Converts between JSON text and plain .NET objects. Deserialize parses with System.Text.Json's
 * JsonDocument, and ToObject copies each element recursively into dictionaries, lists and scalars.
 * Serialize walks a value recursively through Write and appends compact JSON, with no whitespace,
 * to one StringBuilder. Only the types that Write tests for get JSON structure; any other value is
 * written as its invariant string.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// Reads and writes JSON as plain objects: an object is a Dictionary&lt;string, object&gt;, an
	/// array a List&lt;object&gt;, a whole number a long, any other number a double, then string,
	/// bool and null.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Returns null for text that is not JSON.
		/// </summary>
		public static object Deserialize(string pJson)
		{
			// JsonDocument.Parse would throw ArgumentNullException for null, which the catch below
			// does not take, so null is answered here.
			if (pJson == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument aDocument = JsonDocument.Parse(pJson))
				{
					// The using disposes the document only after ToObject has copied every value
					// out, so no JsonElement outlives it.
					return ToObject(aDocument.RootElement);
				}
			}
			catch (JsonException)
			{
				// Only JsonException is caught; malformed text such as {a:1} ends here.
				return null;
			}
		}

		public static string Serialize(object pValue)
		{
			StringBuilder aBuilder = new StringBuilder();
			Write(aBuilder, pValue);
			return aBuilder.ToString();
		}

		private static object ToObject(JsonElement pElement)
		{
			switch (pElement.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> aObject = new Dictionary<string, object>();
				foreach (JsonProperty aProperty in pElement.EnumerateObject())
				{
					// If a property name appears twice, the indexer keeps the later value.
					aObject[aProperty.Name] = ToObject(aProperty.Value);
				}
				return aObject;
			case JsonValueKind.Array:
				List<object> aList = new List<object>();
				foreach (JsonElement aItem in pElement.EnumerateArray())
				{
					aList.Add(ToObject(aItem));
				}
				return aList;
			case JsonValueKind.String:
				return pElement.GetString();
			case JsonValueKind.Number:
				long aLong;
				// Example: 42 fits an Int64 and comes back as a long; 4.5 and 1e30 do not, so they
				// come back as double.
				if (pElement.TryGetInt64(out aLong))
				{
					return aLong;
				}
				return pElement.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			// JSON null ends here.
			default:
				return null;
			}
		}

		private static void Write(StringBuilder pBuilder, object pValue)
		{
			if (pValue == null)
			{
				pBuilder.Append("null");
			}
			else if (pValue is string || pValue is char || pValue is System.Enum)
			{
				// This test must come before the IEnumerable branch, since a string is also
				// IEnumerable and would otherwise be written as an array of chars. Serializing the
				// string adds the quotes and escapes, and an enum is written by its name, not its
				// number.
				pBuilder.Append(JsonSerializer.Serialize(pValue.ToString()));
			}
			else if (pValue is bool)
			{
				pBuilder.Append((bool)pValue ? "true" : "false");
			}
			else if (pValue is IDictionary)
			{
				// IDictionary is tested before IEnumerable because dictionaries are enumerable
				// too.
				IDictionary aDictionary = (IDictionary)pValue;
				pBuilder.Append('{');
				bool aFirst = true;
				foreach (DictionaryEntry aEntry in aDictionary)
				{
					if (!aFirst)
					{
						pBuilder.Append(',');
					}
					aFirst = false;
					// Keys go through ToString and the string branch, so an integer key 1 is
					// written as "1".
					Write(pBuilder, aEntry.Key.ToString());
					pBuilder.Append(':');
					Write(pBuilder, aEntry.Value);
				}
				pBuilder.Append('}');
			}
			else if (pValue is IEnumerable)
			{
				pBuilder.Append('[');
				bool aFirst = true;
				foreach (object aItem in (IEnumerable)pValue)
				{
					if (!aFirst)
					{
						pBuilder.Append(',');
					}
					aFirst = false;
					Write(pBuilder, aItem);
				}
				pBuilder.Append(']');
			}
			else
			{
				// Numbers end here; InvariantCulture keeps a '.' as the decimal point, so 2.5 is
				// written as 2.5 in any locale.
				pBuilder.Append(System.Convert.ToString(pValue, CultureInfo.InvariantCulture));
			}
		}
	}
}
