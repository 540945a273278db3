// Stand-in for the Unity engine, not the engine: rendering, sound, UI, text, post-processing and events,
// holding what DRASAVO's scripts set and read; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Vector2 size = new Vector2(1, 1);
        public string sortingLayerName = "Default";
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        /// <summary>
        /// A trigger stays set in this stub until SetBool or SetFloat overwrites it. Unity instead
        /// resets a trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = 1; }
        public bool GetBool(string name) { return GetFloat(name) != 0; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out float value) ? value : 0; }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool isPlaying;
        /// <summary>
        /// In this stub Play only raises isPlaying and nothing lowers it. In Unity, isPlaying falls
        /// back to false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    // An orthographic camera showing 2 * orthographicSize units of height on a 1920 x 1080 screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main { get { return Engine.All<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / 1080;
            return transform.position + new Vector3((position.x - 960) * unitsPerPixel, (position.y - 540) * unitsPerPixel, position.z);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}

namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : Object
    {
        public PostProcessingModel dithering = new PostProcessingModel();
        public PostProcessingModel vignette = new PostProcessingModel();
        public PostProcessingModel bloom = new PostProcessingModel();
    }

    public class PostProcessingModel
    {
        public bool enabled;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        UnityAction listeners;
        public void AddListener(UnityAction call) { listeners += call; }
        public void Invoke() { listeners?.Invoke(); }
    }
}
