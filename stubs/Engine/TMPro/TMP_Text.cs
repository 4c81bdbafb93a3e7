// Stand-in for the TextMeshPro package (TMPro): text components whose mesh is one quad a character;
// characters beyond Latin-1 come from a fallback font, whose quads make sub-mesh 1.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo { public char character; public bool isVisible; public int index, vertexIndex, materialReferenceIndex; }
    public struct TMP_MeshInfo { public Mesh mesh; public Vector3[] vertices; public Color32[] colors32; }

    public class TMP_TextInfo
    {
        public int characterCount, materialCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[2];
    }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        TMP_TextInfo info;
        Mesh m;
        readonly Mesh fallbackMesh = new Mesh();
        readonly CanvasRenderer fallbackRenderer = new CanvasRenderer();

        public string text { get => m_text; set { m_text = value; ForceMeshUpdate(); } }
        public TMP_TextInfo textInfo { get { if (info == null) ForceMeshUpdate(); return info; } }
        public Mesh mesh => m ??= new Mesh();

        // Rebuilds textInfo and the meshes: character i is a 10x10 quad at x = 10*i, in the text's colour,
        // in sub-mesh 0, or 1 for the fallback font; vertexIndex counts within its sub-mesh.
        public void ForceMeshUpdate()
        {
            info ??= new TMP_TextInfo();
            string s = m_text ?? "";
            int n = s.Length;
            var v = new[] { new List<Vector3>(), new List<Vector3>() };
            var c = new[] { new List<Color32>(), new List<Color32>() };
            Color32 col = color;
            info.characterCount = n;
            info.characterInfo = new TMP_CharacterInfo[n];
            for (int i = 0; i < n; i++)
            {
                int k = s[i] > '\u00ff' ? 1 : 0;
                info.characterInfo[i] = new TMP_CharacterInfo { character = s[i], isVisible = !char.IsWhiteSpace(s[i]), index = i, vertexIndex = v[k].Count, materialReferenceIndex = k };
                for (int j = 0; j < 4; j++)
                {
                    v[k].Add(new Vector3(10 * i + (j >= 2 ? 10 : 0), j == 1 || j == 2 ? 10 : 0, 0));
                    c[k].Add(col);
                }
            }
            info.materialCount = v[1].Count > 0 ? 2 : 1;
            Mesh[] meshes = { mesh, fallbackMesh };
            for (int k = 0; k < 2; k++)
            {
                meshes[k].vertices = v[k].ToArray();
                meshes[k].colors32 = c[k].ToArray();
                info.meshInfo[k] = new TMP_MeshInfo { mesh = meshes[k], vertices = meshes[k].vertices, colors32 = meshes[k].colors32 };
            }
        }

        // Hands a mesh to the renderer of sub-mesh index: the text's own, or the fallback font's.
        public void UpdateGeometry(Mesh mesh, int index) => (index == 0 ? canvasRenderer : fallbackRenderer).SetMesh(mesh);
    }

    public class TextMeshProUGUI : TMP_Text { }
}
