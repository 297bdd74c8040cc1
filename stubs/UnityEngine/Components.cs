// Stand-in for Unity's engine (UnityEngine), not the engine itself: the built-in components and
// services that the game's scripts call, with no rendering, sound or editor behind them.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // kept in a file so that a later run finds them
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.json";

        static Dictionary<string, string> Read() =>
            File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        static void Write(string key, string value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllText(path, JsonConvert.SerializeObject(prefs));
        }

        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Write(key, value);
        public static int GetInt(string key, int defaultValue) => Read().TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Write(key, value.ToString());
        public static void DeleteAll() => File.Delete(path);
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.tag == "MainCamera");
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>
        /// Any parameter name is accepted and kept here, and an unset one reads false or 0; Unity's
        /// Animator has only its controller's parameters and warns when a script sets another.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0;
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public struct Bounds
    {
        public Vector3 extents;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material own;
        public Material material => own ?? (own = new Material());
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.localScale;
                // Extents here are half the transform's own local scale, as if every renderer drew
                // a one-unit square; Unity works them out from the sprite or mesh in world space.
                return new Bounds { extents = new Vector3(Mathf.Abs(s.x) / 2, Mathf.Abs(s.y) / 2, Mathf.Abs(s.z) / 2) };
            }
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public float duration;
    }

    public struct Rect
    {
        public float width;
    }

    public class RectTransform : Component
    {
        public Rect rect;
    }

    // the editor's scene view is not rebuilt: gizmos draw nothing
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }
}

// one type each, so that the scripts' using lines resolve
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
