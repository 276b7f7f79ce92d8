// Stand-in for UnityEngine.Random: xorshift128 generator seeded from the clock, with Unity's Range/value conventions.
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        private struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static State s_State = MakeState(Environment.TickCount ^ (int)DateTime.UtcNow.Ticks);
        private static readonly object s_Lock = new object();

        private static State MakeState(int seed)
        {
            State st;
            st.s0 = (uint)seed;
            st.s1 = st.s0 * 1812433253u + 1u;
            st.s2 = st.s1 * 1812433253u + 1u;
            st.s3 = st.s2 * 1812433253u + 1u;
            return st;
        }

        private static uint NextUInt()
        {
            lock (s_Lock)
            {
                uint t = s_State.s0 ^ (s_State.s0 << 11);
                s_State.s0 = s_State.s1;
                s_State.s1 = s_State.s2;
                s_State.s2 = s_State.s3;
                s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
                return s_State.s3;
            }
        }

        // Uniform in [0, 1], both ends included.
        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        // Inclusive of both min and max.
        public static float Range(float min, float max)
        {
            float t = value;
            return t * max + (1f - t) * min;
        }

        // min inclusive, max exclusive; returns min when they are equal (and a value in (max, min] when min > max).
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + (long)(NextUInt() % (uint)((long)max - min)));
            if (min > max) return (int)(min - (long)(NextUInt() % (uint)((long)min - max)));
            return min;
        }
    }
}
