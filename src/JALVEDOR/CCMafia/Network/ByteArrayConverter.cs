/*
 * Writes single values into a byte buffer at a given index and returns the index just past them,
 * so writes chain as pos = Convert(a, buf, pos); pos = Convert(b, buf, pos). Multi-byte values
 * come from BitConverter and are copied in by Put; one-byte types are stored directly.
 */
using System;

namespace JALVEDOR.CCMafia.Network
{
	/// <summary>
	/// Writes one value into a buffer in BitConverter's byte order, the order Serializer reads
	/// back, and returns the index just past it. Bool, byte, sbyte and char take one byte.
	/// </summary>
	public static class ByteArrayConverter
	{
		public static int Convert(UInt16 pValue, byte[] pBuffer, int pStart)
		{
			return Put(BitConverter.GetBytes(pValue), pBuffer, pStart);
		}

		public static int Convert(Int16 pValue, byte[] pBuffer, int pStart)
		{
			return Put(BitConverter.GetBytes(pValue), pBuffer, pStart);
		}

		public static int Convert(UInt32 pValue, byte[] pBuffer, int pStart)
		{
			return Put(BitConverter.GetBytes(pValue), pBuffer, pStart);
		}

		public static int Convert(Int32 pValue, byte[] pBuffer, int pStart)
		{
			// An Int32 written at index 4 fills bytes 4 to 7 and returns 8.
			return Put(BitConverter.GetBytes(pValue), pBuffer, pStart);
		}

		public static int Convert(Int64 pValue, byte[] pBuffer, int pStart)
		{
			return Put(BitConverter.GetBytes(pValue), pBuffer, pStart);
		}

		public static int Convert(Single pValue, byte[] pBuffer, int pStart)
		{
			return Put(BitConverter.GetBytes(pValue), pBuffer, pStart);
		}

		public static int Convert(Double pValue, byte[] pBuffer, int pStart)
		{
			return Put(BitConverter.GetBytes(pValue), pBuffer, pStart);
		}

		public static int Convert(Byte pValue, byte[] pBuffer, int pStart)
		{
			// Nothing checks the index; a pStart outside the buffer throws
			// IndexOutOfRangeException.
			pBuffer[pStart] = pValue;
			return pStart + 1;
		}

		public static int Convert(SByte pValue, byte[] pBuffer, int pStart)
		{
			// The cast keeps the bit pattern, so -1 is stored as 255.
			return Convert((byte)pValue, pBuffer, pStart);
		}

		public static int Convert(Boolean pValue, byte[] pBuffer, int pStart)
		{
			// true is stored as 1 and false as 0.
			return Convert((byte)(pValue ? 1 : 0), pBuffer, pStart);
		}

		public static int Convert(Char pValue, byte[] pBuffer, int pStart)
		{
			// Only the low byte of the char is kept, so a char above 255 loses its high byte.
			return Convert((byte)pValue, pBuffer, pStart);
		}

		private static int Put(byte[] pBytes, byte[] pBuffer, int pStart)
		{
			// Array.Copy throws when fewer than pBytes.Length bytes remain after pStart, for
			// example an Int64 at index 4 in an 8-byte buffer.
			Array.Copy(pBytes, 0, pBuffer, pStart, pBytes.Length);
			return pStart + pBytes.Length;
		}
	}
}
