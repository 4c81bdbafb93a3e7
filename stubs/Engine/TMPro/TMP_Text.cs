// Stand-in for the TextMeshPro package (TMPro): text components whose mesh is one quad a character.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo { public char character; public bool isVisible; public int vertexIndex; }
    public struct TMP_MeshInfo { public Vector3[] vertices; public Color32[] colors32; }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];
    }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        TMP_TextInfo info;
        Mesh m;

        public string text { get => m_text; set { m_text = value; ForceMeshUpdate(); } }
        public TMP_TextInfo textInfo { get { if (info == null) ForceMeshUpdate(); return info; } }
        public Mesh mesh => m ??= new Mesh();

        // Rebuilds textInfo and the mesh: character i is a 10x10 quad at x = 10*i, in the text's colour.
        public void ForceMeshUpdate()
        {
            info ??= new TMP_TextInfo();
            string s = m_text ?? "";
            int n = s.Length;
            var v = new Vector3[4 * n];
            var c = new Color32[4 * n];
            Color32 col = color;
            info.characterCount = n;
            info.characterInfo = new TMP_CharacterInfo[n];
            for (int i = 0; i < n; i++)
            {
                info.characterInfo[i] = new TMP_CharacterInfo { character = s[i], isVisible = !char.IsWhiteSpace(s[i]), vertexIndex = 4 * i };
                for (int j = 0; j < 4; j++)
                {
                    v[4 * i + j] = new Vector3(10 * i + (j >= 2 ? 10 : 0), j == 1 || j == 2 ? 10 : 0, 0);
                    c[4 * i + j] = col;
                }
            }
            info.meshInfo[0] = new TMP_MeshInfo { vertices = v, colors32 = c };
            mesh.vertices = v;
            mesh.colors32 = c;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
