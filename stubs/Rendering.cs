// Stand-in for the Unity engine (stubs/): renderers, lights, animators, particles, IMGUI labels and screenshots; nothing is drawn or heard, only state is kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    // Parameters are only stored; no animation runs.
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> triggers = new Dictionary<string, int>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }

        public void SetTrigger(string name)
        {
            triggers.TryGetValue(name, out int count);
            triggers[name] = count + 1;
        }

        // Readers for the host.
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }

        // How many times SetTrigger was called with name.
        public int GetTriggerCount(string name) { return triggers.TryGetValue(name, out int c) ? c : 0; }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public class Mesh : Object
    {
        public Mesh() { }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Unity gives Sprite no public constructor, since sprites come from Sprite.Create; this
        /// stub lets an empty one be made directly.
        /// </summary>
        public Sprite() { }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        // The renderer whose own copy this is, if any (see Renderer.material).
        internal Renderer owner;

        /// <summary>
        /// Unity's Material constructors take a Shader or another Material, but this stub adds a
        /// parameterless one that has no shader and starts with a white "_Color".
        /// </summary>
        public Material()
        {
            colors["_Color"] = Color.white;
        }

        internal Material(Material source)
        {
            colors = new Dictionary<string, Color>(source.colors);
            name = source.name + " (Instance)";
        }

        // The main colour, the same as the "_Color" property.
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color c) ? c : Color.clear;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;

        // Host-settable size of the bounds, which are centred on transform.position.
        public Vector3 boundsSize = Vector3.one;

        public Bounds bounds
        {
            get { return new Bounds(transform.position, boundsSize); }
        }

        // As in Unity, reading gives this renderer its own copy of an assigned material, so changes
        // do not reach other renderers; one is created on first read if none was assigned.
        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material();
                    m_Material.owner = this;
                }
                else if (!ReferenceEquals(m_Material.owner, this))
                {
                    m_Material = new Material(m_Material);
                    m_Material.owner = this;
                }
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];

        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
        public float widthMultiplier { get; set; } = 1f;

        // Resizing keeps the existing points; new ones are zero.
        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.Log("LineRenderer.SetPosition index out of bounds: " + index);
                return;
            }
            positions[index] = position;
        }

        // Copies as many points as fit in positionCount.
        public void SetPositions(Vector3[] newPositions)
        {
            Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    // No particles exist; the modules only keep their settings, and playing is a timed flag.
    public class ParticleSystem : Component
    {
        private float m_Duration = 5f;
        private float m_SimulationSpeed = 1f;
        private MinMaxGradient m_StartColor = Color.white;
        private MinMaxCurve m_StartLifetime = 5f;
        private MinMaxCurve m_StartSize = 1f;
        private float m_ShapeRadius = 1f;
        private bool m_ColorOverLifetimeEnabled;
        private MinMaxGradient m_ColorOverLifetime = Color.white;
        private MinMaxCurve m_SizeOverLifetime = 1f;
        // Playing state is not copied by Instantiate.
        [NonSerialized] private bool m_IsPlaying;
        [NonSerialized] private float m_Time;

        // Host-settable: a non-looping system stops by itself after duration plus the longest lifetime.
        public bool looping = true;

        // Host-settable (Unity's main.playOnAwake): the system starts playing whenever its object becomes active.
        public bool playOnAwake;

        public bool isPlaying { get { return m_IsPlaying; } }

        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule(this); } }

        // Play, Stop and Clear also act on particle systems in the children, as in Unity.
        public void Play()
        {
            m_IsPlaying = true;
            m_Time = 0f;
            ForChildren(p => p.Play());
        }

        public void Stop()
        {
            m_IsPlaying = false;
            ForChildren(p => p.Stop());
        }

        public void Clear()
        {
            ForChildren(p => p.Clear());
        }

        /// <summary>
        /// Only direct children are checked, and the action recurses from each child that has a
        /// system. A system under a child with no ParticleSystem is therefore never reached,
        /// whereas Unity's withChildren option reaches every descendant system.
        /// </summary>
        private void ForChildren(Action<ParticleSystem> action)
        {
            Transform t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                ParticleSystem child = t.GetChild(i).GetComponent<ParticleSystem>();
                if (child != null)
                {
                    action(child);
                }
            }
        }

        internal override void EngineFrame()
        {
            if (!m_IsPlaying || looping)
            {
                return;
            }
            m_Time += Time.deltaTime * m_SimulationSpeed;
            // With the defaults of duration 5 and lifetime 5, a non-looping system stops after 10
            // seconds of deltaTime times simulationSpeed, which is 5 real seconds at speed 2. A
            // lifetime set as a curve has constantMax 0, so the stop then comes at the duration
            // alone.
            if (m_Time >= m_Duration + m_StartLifetime.constantMax)
            {
                m_IsPlaying = false;
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public float duration
            {
                get { return m_ParticleSystem.m_Duration; }
                set { m_ParticleSystem.m_Duration = value; }
            }

            public float simulationSpeed
            {
                get { return m_ParticleSystem.m_SimulationSpeed; }
                set { m_ParticleSystem.m_SimulationSpeed = value; }
            }

            public MinMaxGradient startColor
            {
                get { return m_ParticleSystem.m_StartColor; }
                set { m_ParticleSystem.m_StartColor = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_ParticleSystem.m_StartLifetime; }
                set { m_ParticleSystem.m_StartLifetime = value; }
            }

            public MinMaxCurve startSize
            {
                get { return m_ParticleSystem.m_StartSize; }
                set { m_ParticleSystem.m_StartSize = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal ShapeModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public float radius
            {
                get { return m_ParticleSystem.m_ShapeRadius; }
                set { m_ParticleSystem.m_ShapeRadius = value; }
            }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal ColorOverLifetimeModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public bool enabled
            {
                get { return m_ParticleSystem.m_ColorOverLifetimeEnabled; }
                set { m_ParticleSystem.m_ColorOverLifetimeEnabled = value; }
            }

            public MinMaxGradient color
            {
                get { return m_ParticleSystem.m_ColorOverLifetime; }
                set { m_ParticleSystem.m_ColorOverLifetime = value; }
            }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal SizeOverLifetimeModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public MinMaxCurve size
            {
                get { return m_ParticleSystem.m_SizeOverLifetime; }
                set { m_ParticleSystem.m_SizeOverLifetime = value; }
            }
        }

        // Either a constant or a curve scaled by a multiplier. As in Unity, constant and
        // constantMax share one value.
        [Serializable]
        public struct MinMaxCurve
        {
            private float m_ConstantMax;
            private float m_CurveMultiplier;
            private AnimationCurve m_Curve;

            public MinMaxCurve(float constant)
            {
                m_ConstantMax = constant;
                m_CurveMultiplier = 0f;
                m_Curve = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                m_ConstantMax = 0f;
                m_CurveMultiplier = multiplier;
                m_Curve = curve;
            }

            public float constant
            {
                get { return m_ConstantMax; }
                set { m_ConstantMax = value; }
            }

            public float constantMax
            {
                get { return m_ConstantMax; }
                set { m_ConstantMax = value; }
            }

            // Readers for the host.
            public AnimationCurve curve { get { return m_Curve; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // Either a colour or a gradient.
        [Serializable]
        public struct MinMaxGradient
        {
            private Color m_Color;
            private Gradient m_Gradient;

            public MinMaxGradient(Color color)
            {
                m_Color = color;
                m_Gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                m_Color = Color.white;
                m_Gradient = gradient;
            }

            public Color color
            {
                get { return m_Color; }
                set { m_Color = value; }
            }

            // Reader for the host.
            public Gradient gradient { get { return m_Gradient; } }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }

            public static implicit operator MinMaxGradient(Gradient gradient)
            {
                return new MinMaxGradient(gradient);
            }
        }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    // Labels are recorded, not drawn.
    public static class GUI
    {
        // Texts of the labels drawn this frame, in order; the host clears it before OnGUI.
        public static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add(text);
        }
    }

    public static class ScreenCapture
    {
        // Writes a black PNG of the screen size times superSize; a relative path is relative to the
        // current directory.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int scale = Math.Max(1, superSize);
            int width = Math.Max(1, Screen.width * scale);
            int height = Math.Max(1, Screen.height * scale);
            // The file is written at once and its pixels are always black, whereas Unity writes
            // the screenshot from what was rendered, at the end of the frame.
            using (FileStream file = new FileStream(Path.GetFullPath(filename), FileMode.Create, FileAccess.Write))
            {
                WriteBlankPng(file, width, height);
            }
        }

        private static void WriteBlankPng(Stream output, int width, int height)
        {
            output.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

            // IHDR: size, 8 bits per channel, colour type 2 (RGB), no interlace.
            byte[] header = new byte[13];
            PutInt(header, 0, width);
            PutInt(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            WriteChunk(output, "IHDR", header);

            // Each row is a filter byte (0) followed by black pixels.
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }
            WriteChunk(output, "IDAT", compressed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            byte[] length = new byte[4];
            PutInt(length, 0, data.Length);
            output.Write(length, 0, 4);

            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                typeAndData[i] = (byte)type[i];
            }
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            output.Write(typeAndData, 0, typeAndData.Length);

            byte[] crc = new byte[4];
            PutInt(crc, 0, (int)Crc32(typeAndData));
            output.Write(crc, 0, 4);
        }

        private static void PutInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint[] crcTable;

        // CRC-32 (ISO-HDLC), as PNG requires.
        private static uint Crc32(byte[] data)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data)
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
