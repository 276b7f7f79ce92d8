// Stand-in for UnityEngine.TextAsset and Font: a text asset holds the bytes of its file under
// src/Resources; a font is a blank asset (no glyphs are drawn).
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset() : this(new byte[0])
		{
		}

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public byte[] bytes
		{
			get { return data; }
		}

		/// <summary>The bytes read as text (UTF-8 unless a byte order mark says otherwise).</summary>
		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}

	public sealed class Font : Object
	{
	}
}
