// Stand-in for the Unity engine: the plain components, PlayerPrefs, JsonUtility, UI and events.
// There is no renderer and no sound device: these only hold the values the scripts set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class Material
    {
        public Color color = Color.white;
        public int renderQueue;
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Material() { }

        public Material(Material source)
        {
            color = source.color;
            renderQueue = source.renderQueue;
            values = new Dictionary<string, float>(source.values);
            keywords = new HashSet<string>(source.keywords);
        }

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material();
        private Material own;

        // Each renderer gets a copy of its own on first use.
        public Material material => own ??= new Material(sharedMaterial);
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        // No sound device: playing only marks the source.
        public void Play() => isPlaying = true;
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component { }

    public class AnimationCurve
    {
        private float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };

        // Holds the end values outside the keys.
        public float Evaluate(float time) => Mathf.Lerp(valueStart, valueEnd, (time - timeStart) / (timeEnd - timeStart));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>
    /// Values kept in a JSON file, written on every change, so they outlive the run.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tower-shooter-prefs.json");
        private static Dictionary<string, string> values;

        /// <summary>
        /// Unity's PlayerPrefs has no path; here setting it points at another file and drops the
        /// cached values, so the next read loads them from that file.
        /// </summary>
        public static string path {
            get => file;
            set {
                file = value;
                values = null;
            }
        }

        private static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>
    /// System.Text.Json here also writes public properties and skips private fields marked for
    /// serializing, both of which Unity's JsonUtility handles the other way round.
    /// </summary>
    public static class JsonUtility
    {
        // Writes the public fields.
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action listeners;

        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public readonly Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}
