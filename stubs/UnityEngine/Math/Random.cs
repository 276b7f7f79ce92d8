// Stand-in for UnityEngine.Random: seedable xorshift128 generator with Unity's Range/value conventions.
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static State s_State = MakeState(Environment.TickCount ^ (int)DateTime.UtcNow.Ticks);
        private static int s_Seed;
        private static readonly object s_Lock = new object();

        private static State MakeState(int seed)
        {
            s_Seed = seed;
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

        public static void InitState(int seed) { lock (s_Lock) s_State = MakeState(seed); }

        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        public static State state
        {
            get { lock (s_Lock) return s_State; }
            set { lock (s_Lock) s_State = value; }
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

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float radius = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = value * 2f * Mathf.PI;
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
        }

        public static Quaternion rotation { get { return rotationUniform; } }

        public static Quaternion rotationUniform
        {
            get
            {
                // Shoemake's uniform random rotation.
                double u1 = value, u2 = value * 2.0 * Math.PI, u3 = value * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return Quaternion.Normalize(new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3))));
            }
        }

        public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value), Mathf.Lerp(valueMin, valueMax, value));
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
