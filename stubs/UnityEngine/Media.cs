// Stand-in for the Unity engine: sound, particles, materials and the GUI, as state only, with no output
// device; the GUI keeps the labels of the last frame for the host to print.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        /// <summary>Host side: Unity loads clips as assets.</summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        float playedTime;
        bool playing;
        public AudioClip clip;
        public float volume = 1;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = clip != null;
            playedTime = 0;
        }

        public void Stop() { playing = false; }

        // The clip ends once its length has played.
        internal void Advance(float dt)
        {
            playedTime += dt;
            if (playing && playedTime >= clip.length)
            {
                playing = false;
            }
        }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool enableEmission = true;
        public float emissionRate = 10;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    public class GUITexture : Behaviour
    {
        public Rect pixelInset;
    }

    public static class Screen
    {
        public static int width { get { return 1024; } }
    }

    public class GUIStyle
    {
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
    }

    public static class GUI
    {
        /// <summary>Host side: a label drawn in the last frame, in screen coordinates.</summary>
        public struct DrawnLabel
        {
            public Rect position;
            public string text;
            public Color color;
        }

        /// <summary>Host side: the labels of the last frame.</summary>
        public static readonly List<DrawnLabel> labels = new List<DrawnLabel>();
        static readonly Stack<Rect> groups = new Stack<Rect>();

        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();

        public static void Label(Rect position, string text)
        {
            foreach (Rect group in groups)
            {
                position.x += group.x;
                position.y += group.y;
            }
            labels.Add(new DrawnLabel { position = position, text = text, color = color });
        }

        public static void BeginGroup(Rect position, GUIStyle style) { groups.Push(position); }
        public static void EndGroup() { groups.Pop(); }
    }
}
