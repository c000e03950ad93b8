// Stand-in for the Unity engine (stubs/): TextMeshPro text with a plain per-character mesh; nothing is drawn or heard.
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
        public Vector3[] vertices;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];
    }

    public abstract class TMP_Text : Graphic
    {
        // Rich-text tags such as <b>, </color>, <size=120%> or <sprite=3>.
        private static readonly Regex tagPattern = new Regex("</?[A-Za-z#][^<>]*>");

        // Size of the quad laid out for each character.
        private const float charWidth = 10f;
        private const float lineHeight = 20f;

        private string m_Text = "";
        // The mesh is not copied by Instantiate; a copy rebuilds its own.
        [System.NonSerialized] private readonly TMP_TextInfo m_TextInfo = new TMP_TextInfo();
        [System.NonSerialized] private bool m_MeshDirty = true;

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? "";
                if (newText != m_Text)
                {
                    m_Text = newText;
                    m_MeshDirty = true;
                }
            }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                color = new Color(c.r, c.g, c.b, value);
            }
        }

        // Setting the colour repaints every vertex, which drops per-vertex edits as TextMeshPro does.
        public override Color color
        {
            get { return base.color; }
            set
            {
                base.color = value;
                if (!m_MeshDirty)
                {
                    PaintVertices();
                }
            }
        }

        // Rebuilt from text when read after the text changed.
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_MeshDirty)
                {
                    Rebuild();
                }
                return m_TextInfo;
            }
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            Rebuild();
        }

        // The edited arrays would be pushed to the mesh; nothing is drawn, so they are only kept.
        public void UpdateVertexData()
        {
        }

        // One character per char left after stripping tags, each with a quad of four vertices laid
        // out left to right, line by line (bottom-left, top-left, top-right, bottom-right).
        private void Rebuild()
        {
            string plain = tagPattern.Replace(m_Text, "");
            int count = plain.Length;
            TMP_CharacterInfo[] characters = new TMP_CharacterInfo[count];
            Vector3[] vertices = new Vector3[4 * count];
            float x = 0f;
            float y = 0f;
            for (int i = 0; i < count; i++)
            {
                char c = plain[i];
                characters[i].isVisible = !char.IsWhiteSpace(c);
                characters[i].materialReferenceIndex = 0;
                characters[i].vertexIndex = 4 * i;
                vertices[4 * i] = new Vector3(x, y, 0f);
                vertices[4 * i + 1] = new Vector3(x, y + lineHeight, 0f);
                vertices[4 * i + 2] = new Vector3(x + charWidth, y + lineHeight, 0f);
                vertices[4 * i + 3] = new Vector3(x + charWidth, y, 0f);
                if (c == '\n')
                {
                    x = 0f;
                    y -= lineHeight;
                }
                else
                {
                    x += charWidth;
                }
            }
            m_TextInfo.characterCount = count;
            m_TextInfo.characterInfo = characters;
            m_TextInfo.meshInfo[0].vertices = vertices;
            m_TextInfo.meshInfo[0].colors32 = new Color32[4 * count];
            m_MeshDirty = false;
            PaintVertices();
        }

        private void PaintVertices()
        {
            Color32 c = color;
            Color32[] colors = m_TextInfo.meshInfo[0].colors32;
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = c;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
