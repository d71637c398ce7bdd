// Stand-in for the Unity engine: rendering, animation and asset types as plain data. Nothing is
// drawn or animated; the values are only stored for the scripts and the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor;
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material(Material source)
        {
            if (source != null) color = source.color;
        }

        public void SetColor(string property, Color value)
        {
            if (property == "_Color") color = value;
        }
    }

    public class LineRenderer : Component
    {
        public Material material;
        public float widthMultiplier = 1;
        [SerializeField] List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get { return positions.Count; }
            set
            {
                while (positions.Count < value) positions.Add(Vector3.zero);
                if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
        public int width, height;
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int i = 0; i < blockWidth * blockHeight; i++) pixels[(y + i / blockWidth) * width + x + i % blockWidth] = colors[i];
        }

        /// <summary>
        /// This stub does nothing here, whereas Unity's Apply uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        /// <summary>
        /// This stub ignores rect, pivot and pixelsPerUnit and keeps only the texture, unlike
        /// Unity's Sprite.Create.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture };
        }
    }

    public class Font : Object { }

    public class Animator : Behaviour
    {
        internal Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// This stub does nothing, whereas Unity recomputes the layout of all canvases.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}
