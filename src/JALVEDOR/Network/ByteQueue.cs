using System;
using System.Collections.Generic;

namespace JALVEDOR.Network
{
    /// <summary>
    /// A first-in first-out byte buffer shared by the socket thread and the message code; every
    /// member takes the same lock.
    /// </summary>
    public class ByteQueue
    {
        private readonly List<byte> bytes = new List<byte>();

        /// <summary>
        /// The number of bytes waiting in the queue.
        /// </summary>
        public int Length
        {
            get
            {
                lock (bytes)
                {
                    return bytes.Count;
                }
            }
        }

        /// <summary>
        /// Appends pCount bytes of pBuffer, starting at pOffset.
        /// </summary>
        public void Enqueue(byte[] pBuffer, int pOffset, int pCount)
        {
            lock (bytes)
            {
                bytes.AddRange(new ArraySegment<byte>(pBuffer, pOffset, pCount));
            }
        }

        /// <summary>
        /// Moves up to pCount bytes into pBuffer at pOffset and returns how many were moved.
        /// </summary>
        public int Dequeue(byte[] pBuffer, int pOffset, int pCount)
        {
            lock (bytes)
            {
                int aCount = Peek(pBuffer, pOffset, pCount);
                bytes.RemoveRange(0, aCount);
                return aCount;
            }
        }

        /// <summary>
        /// Copies up to pCount bytes into pBuffer at pOffset without removing them; returns how many
        /// were copied.
        /// </summary>
        public int Peek(byte[] pBuffer, int pOffset, int pCount)
        {
            lock (bytes)
            {
                int aCount = Math.Min(pCount, bytes.Count);
                bytes.CopyTo(0, pBuffer, pOffset, aCount);
                return aCount;
            }
        }

        public void Clear()
        {
            lock (bytes)
            {
                bytes.Clear();
            }
        }
    }
}
