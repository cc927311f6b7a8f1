// Stand-ins for Unity's assets and the components that only keep state here: Material, Shader,
// Texture, Sprite, TextAsset, AudioClip, Renderer, AudioSource, Animator and Rigidbody. Nothing is
// drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// An unknown name makes and keeps a new shader, where Unity's Shader.Find returns null.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shaders[name] = shader = new Shader { name = name };
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id))
            {
                ids[name] = id = ids.Count + 1;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return colors.TryGetValue(propertyName, out value) ? value : Color.white;
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public float GetFloat(int nameID)
        {
            float value;
            return floats.TryGetValue(nameID, out value) ? value : 0f;
        }
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Renderer : Component
    {
        private Material m_Material;

        /// <summary>
        /// This renderer's own material, made on first use.
        /// </summary>
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material(Shader.Find("Standard"))); }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public bool isPlaying { get; private set; }
        public AudioClip lastClip { get; private set; }

        /// <summary>
        /// isPlaying stays true until Pause or Stop, since no clip ever ends here; Unity clears it
        /// when the clip finishes.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        /// <summary>
        /// The delay is ignored, so playback counts as started at once rather than after delay
        /// seconds as in Unity.
        /// </summary>
        public void PlayDelayed(float delay)
        {
            Play();
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            isPlaying = true;
            lastClip = oneShot;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return parameters.TryGetValue(name, out value) && value;
        }

        /// <summary>
        /// The trigger stays true until Rebind clears it, where Unity resets it once a transition
        /// uses it.
        /// </summary>
        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }

        /// <summary>
        /// Starts the animator afresh: every parameter back to its default.
        /// </summary>
        public void Rebind()
        {
            parameters.Clear();
        }
    }

    public enum ForceMode { Acceleration }

    public class Rigidbody : Component
    {
        public float maxAngularVelocity = 7f;
        public Vector3 angularVelocity;

        /// <summary>
        /// A torque in local axes that changes the angular velocity over this frame, capped at
        /// maxAngularVelocity.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            // The change lands at once and is scaled by Time.deltaTime, where Unity applies added
            // torque at the next physics step.
            angularVelocity = angularVelocity + transform.rotation * torque * Time.deltaTime;
            if (angularVelocity.magnitude > maxAngularVelocity)
            {
                angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            }
        }
    }
}
