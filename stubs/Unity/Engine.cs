// Stand-in for what the Unity engine itself does for a scene: a plain stand-in, not Unity's code.
// It keeps the scene's objects, runs the frames (Awake, Start, Update, coroutines, OnDestroy), shows
// the screen as text whenever it changes and takes typed input: a button's name clicks it and
// `escape` is the Escape key (Android's Back) for one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace UnityStandIn
{
    public static class Engine
    {
        private class Coroutine
        {
            public MonoBehaviour Owner;
            public IEnumerator Routine;
        }

        private const BindingFlags INSTANCE_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static double _lastFrameTime;
        private static string _lastScreen;

        /// <summary>Where the screen is printed.</summary>
        public static TextWriter Output = Console.Out;
        /// <summary>Where Debug.Log writes.</summary>
        public static TextWriter LogOutput = Console.Error;
        /// <summary>The file that keeps PlayerPrefs between starts.</summary>
        public static string PlayerPrefsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XOGame", "PlayerPrefs.json");

        /// <summary>True once Application.Quit has ended the frame loop.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>True while no coroutine, delayed action, Awake or Start is still to run.</summary>
        public static bool IsSettled
        {
            get
            {
                if (_coroutines.Count > 0) return false;
                foreach (MonoBehaviour behaviour in Behaviours())
                {
                    if (!behaviour._isStarted && behaviour.enabled && behaviour.gameObject.activeInHierarchy) return false;
                }
                return true;
            }
        }

        /// <summary>The screen as it stands now: each enabled canvas on an active object with what it shows.</summary>
        public static string Screen
        {
            get
            {
                StringBuilder screen = new StringBuilder();
                VisitScreen(delegate (GameObject inObject, int inDepth, string inLine)
                {
                    screen.Append(' ', inDepth * 2).AppendLine(inLine);
                });
                return screen.ToString();
            }
        }

        /// <summary>Sets a serialized field before Awake, as a scene file would.</summary>
        public static T Set<T>(this T inComponent, string inField, object inValue) where T : Component
        {
            for (Type type = inComponent.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(inField, INSTANCE_FLAGS | BindingFlags.DeclaredOnly);
                // Unity also leaves out public fields marked NonSerialized and readonly fields
                // when it loads a scene. This checks only for public or SerializeField, so it sets
                // those fields too.
                if (field != null && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                {
                    field.SetValue(inComponent, inValue);
                    return inComponent;
                }
            }
            throw new ArgumentException(inComponent.GetType().Name + " has no serialized field " + inField);
        }

        /// <summary>Takes typed lines once the screen has settled, until the input ends or the game quits.</summary>
        public static void Run(TextReader inInput, bool inIsEchoed)
        {
            RunUntilSettled();
            while (!HasQuit)
            {
                if (!inIsEchoed) Output.Write("> ");
                string line = inInput.ReadLine();
                if (line == null) break;
                if (inIsEchoed) Output.WriteLine("> " + line);
                Type(line);
            }
        }

        /// <summary>Applies one typed line, then runs frames until the screen settles.</summary>
        public static void Type(string inLine)
        {
            inLine = inLine.Trim();
            if (inLine.Equals("escape", StringComparison.OrdinalIgnoreCase))
            {
                _keysDown.Add(KeyCode.Escape);
            }
            else if (inLine.Length > 0)
            {
                Button button = FindButtonOnScreen(inLine);
                if (button == null)
                {
                    Output.WriteLine("There is no button '" + inLine + "' on the screen.");
                }
                else if (!button.interactable)
                {
                    Output.WriteLine("'" + button.gameObject.name + "' can't be clicked now.");
                }
                else
                {
                    button.onClick.Invoke();
                }
            }
            RunUntilSettled();
        }

        public static void RunUntilSettled()
        {
            do
            {
                Thread.Sleep(10);
                Frame();
            } while (!IsSettled && !HasQuit);
        }

        public static void Frame()
        {
            double now = _clock.Elapsed.TotalSeconds;
            Time.deltaTime = _lastFrameTime == 0 ? 0 : (float)(now - _lastFrameTime);
            Time.time += Time.deltaTime;
            _lastFrameTime = now;

            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                // Awake waits here for the next Frame. Unity calls it at once when a component is
                // added to an active object or when the object is instantiated. OnEnable and
                // OnDisable are never called here, while Unity calls OnEnable right after Awake.
                if (!behaviour._isAwake && !behaviour._isDestroyed && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour._isAwake = true;
                    Call(behaviour, "Awake");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._isAwake && !behaviour._isStarted && !behaviour._isDestroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour._isStarted = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._isStarted && !behaviour._isDestroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                // A yielded IEnumerator or null counts here as a wait of one frame, so a nested
                // routine is not run and waited for as Unity does. Only a YieldInstruction's
                // keepWaiting holds a routine back.
                YieldInstruction wait = coroutine.Routine.Current as YieldInstruction;
                // Only destroying the owner ends a routine here. Unity also stops an object's
                // coroutines when the object is made inactive.
                if (!coroutine.Owner._isDestroyed && wait != null && wait.keepWaiting) continue;
                if (coroutine.Owner._isDestroyed || !Step(coroutine.Routine)) _coroutines.Remove(coroutine);
            }
            _keysDown.Clear();

            string screen = Screen;
            if (screen != _lastScreen)
            {
                _lastScreen = screen;
                Output.WriteLine();
                Output.Write(screen);
            }
        }

        /// <summary>Destroys every object and forgets the frames, input and quit of the last run.</summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in _objects.ToArray())
            {
                if (gameObject.transform.parent == null) Destroy(gameObject);
            }
            _objects.Clear();
            _coroutines.Clear();
            _keysDown.Clear();
            _lastScreen = null;
            _lastFrameTime = 0;
            Time.time = 0;
            HasQuit = false;
        }

        internal static void Register(GameObject inObject)
        {
            _objects.Add(inObject);
        }

        internal static void Destroy(GameObject inObject)
        {
            foreach (Transform child in inObject.transform._children.ToArray())
            {
                Destroy(child.gameObject);
            }
            foreach (Component component in inObject._components)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour._isAwake && !behaviour._isDestroyed) Call(behaviour, "OnDestroy");
                component._isDestroyed = true;
            }
            inObject._isDestroyed = true;
            inObject.transform.SetParent(null);
            _objects.Remove(inObject);
        }

        /// <summary>The first component of that type on a live object, for a test to look into.</summary>
        public static T FindObjectOfType<T>() where T : Component
        {
            // Unity's Object.FindObjectOfType passes over inactive objects. This returns a match
            // from any registered object, active or not.
            foreach (GameObject gameObject in _objects)
            {
                T component = gameObject.GetComponent<T>();
                if (component != null) return component;
            }
            return null;
        }

        internal static void StartCoroutine(MonoBehaviour inOwner, IEnumerator inRoutine)
        {
            if (Step(inRoutine))
            {
                _coroutines.Add(new Coroutine { Owner = inOwner, Routine = inRoutine });
            }
        }

        internal static bool IsKeyDown(KeyCode inKey)
        {
            return _keysDown.Contains(inKey);
        }

        internal static void Quit()
        {
            Log("Application.Quit");
            HasQuit = true;
        }

        internal static void Log(object inMessage)
        {
            LogOutput.WriteLine("[log] " + inMessage);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in _objects)
            {
                foreach (Component component in gameObject._components)
                {
                    if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        /// <summary>As in Unity, an exception in a script is logged and the frame goes on.</summary>
        private static void Call(MonoBehaviour inBehaviour, string inMethod)
        {
            MethodInfo method = inBehaviour.GetType().GetMethod(inMethod, INSTANCE_FLAGS, null, System.Type.EmptyTypes, null);
            if (method == null) return;
            try
            {
                method.Invoke(inBehaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Log("Exception: " + e.InnerException);
            }
        }

        private static bool Step(IEnumerator inRoutine)
        {
            try
            {
                return inRoutine.MoveNext();
            }
            catch (Exception e)
            {
                Log("Exception: " + e);
                return false;
            }
        }

        private static Button FindButtonOnScreen(string inName)
        {
            Button found = null;
            VisitScreen(delegate (GameObject inObject, int inDepth, string inLine)
            {
                Button button = inObject.GetComponent<Button>();
                if (found == null && button != null && button.enabled && inObject.name.Equals(inName, StringComparison.OrdinalIgnoreCase))
                {
                    found = button;
                }
            });
            return found;
        }

        /// <summary>
        /// Visits each enabled canvas on an active object, then every active object under it (a nested
        /// canvas shows on its own), with the line it shows: a button as [name], marked (off) when it
        /// can't be clicked, a text as its text, an image as its sprite, or as a bar when its
        /// RectTransform is stretched to anchorMax.
        /// </summary>
        private static void VisitScreen(Action<GameObject, int, string> inVisit)
        {
            foreach (GameObject gameObject in _objects)
            {
                Canvas canvas = gameObject.GetComponent<Canvas>();
                if (canvas != null && canvas.enabled && gameObject.activeInHierarchy)
                {
                    inVisit(gameObject, 0, "== " + gameObject.name + " ==");
                    VisitObject(gameObject, 0, inVisit);
                }
            }
        }

        private static void VisitObject(GameObject inObject, int inDepth, Action<GameObject, int, string> inVisit)
        {
            List<string> parts = new List<string>();
            foreach (Component component in inObject._components)
            {
                Behaviour behaviour = component as Behaviour;
                if (behaviour == null || !behaviour.enabled) continue;
                if (component is Button button)
                {
                    parts.Add("[" + inObject.name + "]" + (button.interactable ? string.Empty : "(off)"));
                }
                else if (component is Text text && text.text.Length > 0)
                {
                    parts.Add(text.text);
                }
                else if (component is Image image && inObject.transform is RectTransform rect)
                {
                    int filled = (int)Math.Round(rect.anchorMax.x * 20);
                    parts.Add("|" + new string('#', filled) + new string('-', 20 - filled) + "|");
                }
                else if (component is Image spriteImage && spriteImage.sprite != null)
                {
                    parts.Add("<" + spriteImage.sprite.name + ">");
                }
            }
            if (parts.Count > 0) inVisit(inObject, inDepth, string.Join(" ", parts));
            foreach (Transform child in inObject.transform._children)
            {
                if (child.gameObject.activeSelf && child.GetComponent<Canvas>() == null)
                {
                    VisitObject(child.gameObject, inDepth + 1, inVisit);
                }
            }
        }
    }
}
