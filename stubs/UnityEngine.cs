// A plain stand-in for the Unity engine, not the engine: only the members that the game calls. The
// scene is a list of live behaviours, a frame is one call of Application.runFrame(), the console is
// the screen, and PlayerPrefs is a small file in the working folder. example/Program.cs runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        // The scene's live behaviours.
        internal static List<MonoBehaviour> Scene = new List<MonoBehaviour>();

        public static T FindObjectOfType<T>() where T : Object {
            return Scene.OfType<T>().FirstOrDefault();
        }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() {
            return new T();
        }
    }

    public class GameObject : Object {
        // The behaviour joins the scene; its Start() is called on the next frame.
        public T AddComponent<T>() where T : MonoBehaviour, new() {
            T behaviour = new T();
            Scene.Add(behaviour);
            Application.Starting.Add(behaviour);
            return behaviour;
        }
    }

    public class MonoBehaviour : Object {
        // Runs the routine up to its first yield at once, then one step a frame.
        public void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext()) {
                Application.Routines.Add(routine);
            }
        }

        // Calls the behaviour's own method of that name, public or private, where it has one.
        internal object call(string name, params object[] args) {
            MethodInfo method = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method == null ? null : method.Invoke(this, args);
        }
    }

    // Waits one frame.
    public class WaitForSeconds {
        public WaitForSeconds(float seconds) {
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogError(object message) {
            Console.Error.WriteLine(message);
        }
    }

    public static class Random {
        private static System.Random Source = new System.Random();

        // The upper bound is left out.
        public static int Range(int min, int max) {
            return Source.Next(min, max);
        }
    }

    public static class Mathf {
        public static int Max(int a, int b) {
            return Math.Max(a, b);
        }

        public static int Min(int a, int b) {
            return Math.Min(a, b);
        }
    }

    public static class PlayerPrefs {
        private const string FILE = "PlayerPrefs.txt";

        // Lines of key=value; a missing key gives "".
        public static string GetString(string key) {
            string line = File.Exists(FILE) ? File.ReadLines(FILE).FirstOrDefault(l => l.StartsWith(key + "=")) : null;
            return line == null ? "" : line.Substring(key.Length + 1);
        }

        public static void SetString(string key, string value) {
            IEnumerable<string> others = File.Exists(FILE) ? File.ReadAllLines(FILE).Where(l => !l.StartsWith(key + "=")) : new string[0];
            File.WriteAllLines(FILE, others.Append(key + "=" + value));
        }
    }

    public static class Application {
        internal static List<MonoBehaviour> Starting = new List<MonoBehaviour>();
        internal static List<IEnumerator> Routines = new List<IEnumerator>();
        private static int? PendingLevel;

        // The scene loads again on the next frame.
        public static void LoadLevel(int level) {
            PendingLevel = level;
        }

        public static void Quit() {
            Environment.Exit(0);
        }

        // Runs one frame: a pending level load, pending Start calls, then one step of each coroutine
        // started before this frame. Says whether anything still waits.
        public static bool runFrame() {
            List<IEnumerator> steps = Routines.ToList();
            if (PendingLevel.HasValue) {
                int level = PendingLevel.Value;
                PendingLevel = null;
                // A loaded scene drops the running coroutines, and each behaviour is told the level
                // and started again.
                steps.Clear();
                Routines.Clear();
                foreach (MonoBehaviour behaviour in Object.Scene) {
                    if (behaviour.call("OnLevelWasLoaded", level) is IEnumerator routine) {
                        behaviour.StartCoroutine(routine);
                    }
                    Starting.Add(behaviour);
                }
            }
            List<MonoBehaviour> starting = Starting.ToList();
            Starting.Clear();
            starting.ForEach(behaviour => behaviour.call("Start"));
            foreach (IEnumerator routine in steps) {
                if (!routine.MoveNext()) {
                    Routines.Remove(routine);
                }
            }
            return PendingLevel.HasValue || Starting.Count > 0 || Routines.Count > 0;
        }
    }
}
