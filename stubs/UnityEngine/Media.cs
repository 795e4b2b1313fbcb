// Stand-in for the Unity engine and TMPro, not Unity: sound, animation, UI and immediate-mode GUI
// with no output device; what would be heard or drawn is recorded for the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        float startedAt = float.NaN;

        /// <summary>From Play until Stop, or until a clip that does not loop has run out.</summary>
        public bool isPlaying => clip != null && !float.IsNaN(startedAt) && (loop || Time.time - startedAt < clip.length);

        public void Play()
        {
            startedAt = Time.time;
            Host.Played(clip);
        }

        public void Stop() => startedAt = float.NaN;
        public void PlayOneShot(AudioClip clip) => Host.Played(clip);
        /// <summary>
        /// The volume scale is ignored in this stub, which only records the clip, unlike Unity,
        /// which plays the clip scaled by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => Host.Played(clip);
        /// <summary>
        /// Position and volume are ignored in this stub, unlike Unity, which plays the clip from a
        /// temporary object placed at the given point.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => Host.Played(clip);
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullCompletely
    }

    /// <summary>Keeps parameters by name; a set trigger reads true.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;

        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetBool(string name, bool value) => bools[name] = value;
        /// <summary>
        /// A trigger set here stays true until SetBool clears it, unlike Unity, where a transition
        /// that uses the trigger resets it.
        /// </summary>
        public void SetTrigger(string name) => bools[name] = true;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    public class Camera : Behaviour
    {
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public enum TextAnchor
    {
        UpperLeft,
        MiddleCenter
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) => Host.Labels.Add(text);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
