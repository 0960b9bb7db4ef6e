// Stand-in for the Unity engine (namespace UnityEngine): a plain stand-in, not Unity's code. It holds
// only the members that the game's scripts call; UnityStandIn.Engine does the engine's own part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool _isDestroyed;

        public string name { get; set; }

        public static void Destroy(Object inObject)
        {
            // Only a GameObject can be destroyed here: a component or any other Object fails this
            // cast with InvalidCastException, while Unity's Destroy takes any Object.
            Engine.Destroy((GameObject)inObject);
        }

        public static void DontDestroyOnLoad(Object inObject)
        {
            // The stand-in runs one scene and never unloads it, so every object already survives.
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;

        /// <summary>
        /// As in Unity, typeof(RectTransform) among the components makes the transform a RectTransform.
        /// </summary>
        public GameObject(string inName, params Type[] inComponents)
        {
            name = inName;
            transform = (Transform)AddComponent(Array.IndexOf(inComponents, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform));
            foreach (Type componentType in inComponents)
            {
                if (componentType != typeof(RectTransform))
                {
                    AddComponent(componentType);
                }
            }
            Engine.Register(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool inValue)
        {
            _activeSelf = inValue;
        }

        public Component AddComponent(Type inType)
        {
            Component component = (Component)Activator.CreateInstance(inType);
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in _components)
            {
                if (component is T found) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _isAwake;
        internal bool _isStarted;

        /// <summary>
        /// Runs the routine at once up to its first yield; the frame loop runs the rest.
        /// </summary>
        public void StartCoroutine(IEnumerator inRoutine)
        {
            Engine.StartCoroutine(this, inRoutine);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public void SetParent(Transform inParent)
        {
            if (parent != null) parent._children.Remove(this);
            parent = inParent;
            if (parent != null) parent._children.Add(this);
        }

        public void Rotate(Vector3 inAxis, float inAngle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(inAngle, inAxis);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Unity starts a new RectTransform with both anchors at (0.5, 0.5); this stub starts
        /// anchorMax at (1, 1).
        /// </summary>
        public Vector2 anchorMax { get; set; } = new Vector2(1, 1);
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float inX, float inY)
        {
            x = inX;
            y = inY;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float inX, float inY, float inZ)
        {
            x = inX;
            y = inY;
            z = inZ;
        }

        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public static Vector3 operator -(Vector3 inVector)
        {
            return new Vector3(-inVector.x, -inVector.y, -inVector.z);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float inX, float inY, float inZ, float inW)
        {
            x = inX;
            y = inY;
            z = inZ;
            w = inW;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AngleAxis(float inAngle, Vector3 inAxis)
        {
            double halfAngle = inAngle * Math.PI / 360.0;
            float sin = (float)Math.Sin(halfAngle);
            return new Quaternion(inAxis.x * sin, inAxis.y * sin, inAxis.z * sin, (float)Math.Cos(halfAngle));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float inValue)
        {
            return inValue < 0 ? 0 : inValue > 1 ? 1 : inValue;
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// The int overload: inMax is excluded.
        /// </summary>
        public static int Range(int inMin, int inMax)
        {
            // System.Random throws when inMin is greater than inMax, while Unity's Range accepts
            // that pair without throwing.
            return _random.Next(inMin, inMax);
        }
    }

    public static class Debug
    {
        public static void Log(object inMessage)
        {
            Engine.Log(inMessage);
        }

        public static void LogWarning(object inMessage)
        {
            Engine.Log("Warning: " + inMessage);
        }

        public static void LogError(object inMessage)
        {
            Engine.Log("Error: " + inMessage);
        }
    }

    /// <summary>
    /// Kept as JSON in the file Engine.PlayerPrefsPath names, so values outlive a start, as in Unity.
    /// </summary>
    public static class PlayerPrefs
    {
        private static JObject _prefs;
        private static string _loadedPath;

        private static JObject Prefs
        {
            get
            {
                if (_prefs == null || _loadedPath != Engine.PlayerPrefsPath)
                {
                    _loadedPath = Engine.PlayerPrefsPath;
                    _prefs = File.Exists(_loadedPath) ? JObject.Parse(File.ReadAllText(_loadedPath)) : new JObject();
                }
                return _prefs;
            }
        }

        public static bool HasKey(string inKey)
        {
            return Prefs[inKey] != null;
        }

        public static string GetString(string inKey)
        {
            return Prefs[inKey] != null ? Prefs[inKey].ToString() : string.Empty;
        }

        public static void SetString(string inKey, string inValue)
        {
            Prefs[inKey] = inValue;
            // Every set is written to disk at once here; Unity writes the values out on
            // PlayerPrefs.Save or when the application quits.
            Save();
        }

        public static void SetInt(string inKey, int inValue)
        {
            Prefs[inKey] = inValue;
            Save();
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_loadedPath)));
            File.WriteAllText(_loadedPath, Prefs.ToString());
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        internal static float time;
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode inKey)
        {
            return Engine.IsKeyDown(inKey);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Quit();
        }
    }

    public class YieldInstruction
    {
        internal virtual bool keepWaiting { get { return false; } }
    }

    public class WaitForSeconds : YieldInstruction
    {
        private readonly float _until;

        public WaitForSeconds(float inSeconds)
        {
            _until = Time.time + inSeconds;
        }

        internal override bool keepWaiting { get { return Time.time < _until; } }
    }

    public class Canvas : Behaviour
    {
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Unity's Sprite has no public constructor and is made with Sprite.Create; this one is
        /// built from a name alone.
        /// </summary>
        public Sprite(string inName)
        {
            name = inName;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string inHeader)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float inHeight = 8)
        {
        }
    }
}
