// Stands in for the engine (Unity): sound, animation, cameras, lines and materials, plainly. Each
// Play of a sound or of an animation state prints one line, as Debug.Log does.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// A silent clip of lengthSamples / frequency seconds.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays until Stop or, unless it loops, until its clip's length has passed.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        bool playing;
        double endsAt;

        public bool isPlaying
        {
            get { return playing && (loop || Engine.time < endsAt); }
        }

        public void Play()
        {
            playing = true;
            endsAt = Engine.time + (clip == null ? 0 : clip.length);
            Debug.Log("sound " + name + ": " + (clip == null ? "none" : clip.name));
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName)
        {
            Debug.Log("animation " + name + ": " + stateName);
        }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    public class Material
    {
        public Color color = new Color(1, 1, 1, 1);

        public void SetColor(string name, Color value)
        {
            if (name == "_Color")
            {
                color = value;
            }
        }

        public void SetInt(string name, int value)
        {
        }
    }

    /// <summary>
    /// Starts with one white material; a copy made by Instantiate gets its own materials.
    /// </summary>
    public class Renderer : Component
    {
        public Material[] materials = { new Material() };

        public Material material
        {
            get { return materials[0]; }
        }

        internal override Component Clone()
        {
            Renderer copy = (Renderer)base.Clone();
            copy.materials = materials.Select(m => new Material { color = m.color }).ToArray();
            return copy;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int numPositions
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        /// <summary>
        /// Sets as many positions as the line has, from the start of the array.
        /// </summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, this.positions, Math.Min(positions.Length, this.positions.Length));
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }
}
