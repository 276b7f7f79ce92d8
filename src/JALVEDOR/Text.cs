namespace JALVEDOR
{
	/// <summary>
	/// Helpers for the fixed-size, zero-terminated strings the server sends as byte arrays.
	/// </summary>
	public static class Text
	{
		/// <summary>
		/// Number of bytes before the first zero byte, or the whole length when there is none.
		/// </summary>
		public static int GetCStringSize(byte[] pBytes)
		{
			int size = 0;
			while (size < pBytes.Length && pBytes[size] != 0)
			{
				size++;
			}
			return size;
		}
	}
}
