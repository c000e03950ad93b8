// Stand-in for the Unity engine (stubs/): colours, random numbers, curves, attributes and small settings; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        // t is clamped to [0, 1], as in Unity.
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
        public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
        public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }

        public override string ToString()
        {
            return "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")";
        }
    }

    [Serializable]
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        private static byte ToByte(float v)
        {
            return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        }
    }

    // Unity's global random generator, backed by a System.Random the host can reseed.
    public static class Random
    {
        private static System.Random generator = new System.Random();

        // Host/test hook (also a Unity member): restarts the sequence from seed.
        public static void InitState(int seed)
        {
            // System.Random gives different numbers from Unity's own generator for the same seed.
            // InitState therefore makes runs repeatable only within this stub.
            generator = new System.Random(seed);
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); }
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // max is excluded; equal bounds give min; reversed bounds give a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return generator.Next(minInclusive, maxExclusive);
            }
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            return generator.Next(maxExclusive + 1, minInclusive + 1);
        }
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set { width = value.x; height = value.y; }
        }
    }

    // Piecewise linear: keys sorted by time, clamped to the first and last key outside them.
    [Serializable]
    public class AnimationCurve
    {
        private readonly List<float> times = new List<float>();
        private readonly List<float> values = new List<float>();

        public AnimationCurve() { }

        // Returns the index of the new key, or -1 if a key already sits at that time.
        public int AddKey(float time, float value)
        {
            int index = 0;
            while (index < times.Count && times[index] < time)
            {
                index++;
            }
            if (index < times.Count && times[index] == time)
            {
                return -1;
            }
            times.Insert(index, time);
            values.Insert(index, value);
            return index;
        }

        /// <summary>
        /// Unity interpolates between keys using each key's tangents, and AddKey computes smooth
        /// tangents by default. This stub draws straight lines, so values between keys differ from
        /// Unity's; only the values at the keys match.
        /// </summary>
        public float Evaluate(float time)
        {
            int count = times.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (time <= times[0])
            {
                return values[0];
            }
            if (time >= times[count - 1])
            {
                return values[count - 1];
            }
            int i = 1;
            while (times[i] < time)
            {
                i++;
            }
            float t = (time - times[i - 1]) / (times[i] - times[i - 1]);
            return values[i - 1] + (values[i] - values[i - 1]) * t;
        }
    }

    /// <summary>
    /// Empty here. Unity's Gradient holds colour and alpha keys and can Evaluate, but none of that
    /// exists in this stub.
    /// </summary>
    [Serializable]
    public class Gradient
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class HideInInspector : Attribute
    {
    }

    // The core reads m_Type0..m_Type2 to add the required components.
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        /// <summary>
        /// Only the one-type constructor exists. Unity also has constructors taking two or three
        /// types, which fill m_Type1 and m_Type2, so those fields stay null here.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public enum TransparencySortMode
    {
        Default = 0,
        Perspective = 1
    }

    public static class RenderSettings
    {
        // Unity's default ambient colour for a new scene.
        internal static readonly Color defaultAmbientLight = new Color(0.212f, 0.227f, 0.259f, 1f);

        public static Color ambientLight { get; set; } = defaultAmbientLight;
    }

    public class AudioListener : Behaviour
    {
        // Master volume; nothing is heard, the value is only kept.
        public static float volume { get; set; } = 1f;
    }
}
