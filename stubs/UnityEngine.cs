// Stand-in for the Unity engine (UnityEngine.dll): the objects, components, coroutines and asset bundles
// that SyveVio, the example and the tests call. Not Unity: plain C# objects and a frame loop that the host runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Only null is false here; in Unity a destroyed object also converts to false.
        /// </summary>
        public static implicit operator bool(Object obj) => (object)obj != null;
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        // As in Unity, components are reached on the main thread alone: the one that made the first GameObject.
        private static readonly Thread mainThread;

        static GameObject() => mainThread = Thread.CurrentThread;

        public GameObject() { }

        public GameObject(string name) => this.name = name;

        // Creates the component and calls its Awake.
        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) MonoBehaviour.live.Add(behaviour);
            component.CallMessage("Awake");
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => Thread.CurrentThread == mainThread ? components.OfType<T>().FirstOrDefault()
            : throw new InvalidOperationException("GetComponent can only be called from the main thread");
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        // Calls the message method (Awake, Update), public or private, if the component has one, as Unity does.
        internal void CallMessage(string name) =>
            GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class MonoBehaviour : Component
    {
        private class Routine
        {
            public IEnumerator Body;
            public float Wait;
        }

        private static readonly List<Routine> running = new List<Routine>();
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();

        // Runs the routine to its first yield at once; RunFrame moves it on.
        public void StartCoroutine(IEnumerator routine)
        {
            var started = new Routine { Body = routine };
            if (Resume(started)) running.Add(started);
        }

        private static bool Resume(Routine routine)
        {
            if (!routine.Body.MoveNext()) return false;
            routine.Wait = (routine.Body.Current as WaitForSeconds)?.Seconds ?? 0f;
            return true;
        }

        // One frame of the player loop: each behaviour's Update, if it has one, then each running coroutine whose
        // wait is over goes on by one step. Returns whether any coroutine is still running.
        public static bool RunFrame(float deltaTime)
        {
            foreach (var behaviour in live.ToList())
                behaviour.CallMessage("Update");
            foreach (var routine in running.ToList())
                if ((routine.Wait -= deltaTime) <= 0f && !Resume(routine)) running.Remove(routine);
            return running.Count > 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Sprite : Object { }

    // Reads the blank placeholder that stands for a bundle: one asset path a line, then the components of a prefab.
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string[]> assets = new Dictionary<string, string[]>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            foreach (var line in new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (line.StartsWith('#')) continue;
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                bundle.assets[words[0]] = words[1..];
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object, new()
        {
            if (!assets.TryGetValue(name, out var componentNames)) return null;
            var asset = new T { name = Path.GetFileNameWithoutExtension(name) };
            foreach (var componentName in componentNames) (asset as GameObject).AddComponent(Type.GetType(componentName, true));
            return asset;
        }

        /// <summary>
        /// The argument is ignored; in Unity, true also destroys the objects loaded from the
        /// bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => assets.Clear();
    }
}
