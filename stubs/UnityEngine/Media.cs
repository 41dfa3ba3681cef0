// Stand-in for Unity's lights, audio, meshes and materials (not Unity itself): they hold what they are
// given; an AudioSource plays a clip for its length.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float spotAngle { get; set; } = 30f;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = lengthSamples / (float)frequency };
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; private set; }

        public void Play()
        {
            time = 0f;
            isPlaying = clip;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        /// <summary>Playback advances by pitch; a pitch of zero never reaches the end.</summary>
        private void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime * pitch;
            if (time < clip.length) return;
            if (loop) time = Mathf.Repeat(time, clip.length);
            else Stop();
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Every name gives a new shader here, while Unity's Shader.Find returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new() { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) => name = shader.name;
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];

        public Rendering.IndexFormat indexFormat { get; set; }
        public Vector3[] vertices => _vertices;
        public int[] triangles => _triangles;
        public int vertexCount => _vertices.Length;
        public Color[] colors { get; private set; } = new Color[0];
        public Vector2[] uv { get; private set; } = new Vector2[0];

        public void MarkDynamic() { }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _triangles = new int[0];
            colors = new Color[0];
            uv = new Vector2[0];
        }

        public void SetVertices(List<Vector3> inVertices) => _vertices = inVertices.ToArray();
        public void SetColors(List<Color> inColors) => colors = inColors.ToArray();
        /// <summary>
        /// The channel is ignored, so any channel replaces uv; Unity keeps a separate set of
        /// coordinates for each UV channel, and uv is channel 0.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) => uv = uvs.ToArray();
        /// <summary>
        /// The submesh is ignored and the triangles replace the whole list, whereas Unity keeps one
        /// index list per submesh.
        /// </summary>
        public void SetTriangles(List<int> triangles, int submesh) => _triangles = triangles.ToArray();
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    /// <summary>Filled from its resource file: group paths ("Master/SFX") and exposed parameter names.</summary>
    public class AudioMixer : Object
    {
        [SerializeField] private string[] groups = new string[0];
        [SerializeField] private string[] exposedParameters = new string[0];
        private readonly Dictionary<string, float> _values = new();
        private AudioMixerGroup[] _groups;

        private AudioMixerGroup[] Groups => _groups ??= groups.Select(path => new AudioMixerGroup { name = path, audioMixer = this }).ToArray();

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            Groups.Where(g => g.name == subPath || g.name.EndsWith("/" + subPath) || g.name.StartsWith(subPath + "/")).ToArray();

        public bool SetFloat(string name, float value)
        {
            if (!exposedParameters.Contains(name)) return false;
            _values[name] = value;
            return true;
        }

        /// <summary>
        /// Returns false for a parameter until SetFloat has stored it, while Unity's GetFloat
        /// succeeds for any exposed parameter.
        /// </summary>
        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
