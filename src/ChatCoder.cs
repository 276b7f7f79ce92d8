/*
 * Encodes chat text as UTF-8 into a fixed byte buffer, truncating to the buffer's length, and
 * decodes the first GetCStringSize bytes back into text.
 */
using System;
using System.Text;

public class ChatCoder
{
    public ChatCoder()
    {
    }

    public void EncodeString(string str, byte[] data)
    {
		byte[] encoded = Encoding.UTF8.GetBytes(str);
		Array.Copy(encoded, data, Math.Min(data.Length, encoded.Length));
    }

    public string DecodeString(byte[] stringData)
    {
		return System.Text.Encoding.UTF8.GetString(stringData,0,JALVEDOR.Text.GetCStringSize(stringData));
    }
}
