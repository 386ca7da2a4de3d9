// Stand-in for UnityEngine.Material and UnityEngine.Shader: a material keeps its shader, render queue, keywords and
// named properties (colours, floats, textures, texture offsets) so that what the code sets can be read back.
// Nothing is drawn. Shader.Find returns one Shader object per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        internal Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!byName.TryGetValue(name, out Shader shader) || shader == null)
                byName[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        const string MainColor = "_Color", MainTexture = "_MainTex";

        Shader shaderValue;
        int renderQueueValue = -1;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        List<string> keywords = new List<string>();

        internal Material() : this(Shader.Find("Standard")) { }

        public Material(Shader shader) { shaderValue = shader; }

        /// <summary>A copy of another material's shader and properties.</summary>
        public Material(Material source)
        {
            shaderValue = source.shaderValue;
            renderQueueValue = source.renderQueueValue;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            keywords = new List<string>(source.keywords);
            name = source.name;
        }

        public Shader shader { get { return shaderValue; } set { shaderValue = value; } }

        /// <summary>-1 (the shader's own queue) until set.</summary>
        public int renderQueue { get { return renderQueueValue; } set { renderQueueValue = value; } }

        public Color color { get { return GetColor(MainColor); } set { SetColor(MainColor, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexture); } set { SetTexture(MainTexture, value); } }

        public void SetColor(string name, Color value) { colors[name] = value; }
        /// <summary>A colour never set reads as white, the usual shader default.</summary>
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }

        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
    }
}
