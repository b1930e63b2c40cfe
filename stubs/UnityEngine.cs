// Unity 引擎的替身（stand-in）：本机没有 Unity，引擎不重写；这里只有项目文件调用的成员，各做最朴素的实事。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.keptOnLoad = true;
        }
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> scene = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject Find(string name)
        {
            // This matches whole names only. Unity's GameObject.Find also treats a name containing
            // '/' as a path through the hierarchy.
            return scene.Find(obj => obj.name == name && obj.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here. Unity also sends OnEnable or OnDisable to the object's
            // behaviours.
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// 添加组件；行为组件立即收到 Awake
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            // Awake is sent here even to an inactive object. Unity delays it until the object
            // first becomes active.
            if (component is MonoBehaviour behaviour)
                Player.Add(behaviour);
            return component;
        }

        /// <summary>
        /// 卸载场景：销毁未保留的对象，其行为收到 OnDestroy
        /// </summary>
        internal static void UnloadScene()
        {
            foreach (var obj in scene.FindAll(obj => !obj.keptOnLoad))
            {
                scene.Remove(obj);
                foreach (var behaviour in obj.components.OfType<MonoBehaviour>())
                    Player.Remove(behaviour);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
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
        internal bool started;
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localPosition { get; set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            // Local position and scale stay unchanged here. Unity's one-argument SetParent keeps
            // the world values instead and adjusts the local ones.
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// 按路径（如 "A/B"）查找子对象，隐藏的也算
        /// </summary>
        public Transform Find(string path)
        {
            var found = this;
            foreach (var name in path.Split('/'))
                found = found?.children.Find(child => child.gameObject.name == name);
            return found;
        }
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 up { get; } = new Vector2(0, 1);
        public static Vector2 down { get; } = new Vector2(0, -1);
        public static Vector2 left { get; } = new Vector2(-1, 0);
        public static Vector2 right { get; } = new Vector2(1, 0);

        public override string ToString()
        {
            return $"({x}, {y})";
        }
    }

    /// <summary>
    /// Both == and Equals are exact here. Unity's == on Vector3 accepts differences of about 1e-5.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero { get; } = new Vector3(0, 0, 0);
        public static Vector3 one { get; } = new Vector3(1, 1, 1);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            // t is not clamped here. Unity's Lerp limits it to the range 0 to 1.
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public class Sprite : Object
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Player.HasQuit = true;
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new()
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", Path.GetDirectoryName(path));
            var name = Path.GetFileName(path);
            // This only checks that a matching file exists and returns an empty object carrying
            // the file name. Unity loads the asset's contents.
            if (!Directory.Exists(folder) || Directory.GetFiles(folder, name + ".*").Length == 0)
                return null;
            return new T { name = name };
        }
    }

    /// <summary>
    /// 替身自有：宿主用 Frame 跑一帧，用 HasQuit 得知播放器已退出
    /// </summary>
    public static class Player
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        public static bool HasQuit { get; internal set; }

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            Send(behaviour, "Awake");
        }

        internal static void Remove(MonoBehaviour behaviour)
        {
            behaviours.Remove(behaviour);
            Send(behaviour, "OnDestroy");
        }

        /// <summary>
        /// 跑一帧：新行为先收到 Start，再所有行为收到 Update；本帧中添加的行为从下一帧起
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var present = behaviours.ToArray();
            foreach (var behaviour in present.Where(IsRunning).Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }

            foreach (var behaviour in present.Where(behaviour => behaviour.started && IsRunning(behaviour)))
                Send(behaviour, "Update");
        }

        private static bool IsRunning(MonoBehaviour behaviour)
        {
            return behaviours.Contains(behaviour) && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene activeScene;

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        public static void LoadScene(string sceneName)
        {
            // Unloading and the name change happen at once and create no scene content. Unity's
            // LoadScene takes effect in the following frame.
            GameObject.UnloadScene();
            activeScene = new Scene { name = sceneName };
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction calls;

        public void AddListener(UnityAction call)
        {
            calls += call;
        }

        public void Invoke()
        {
            calls?.Invoke();
        }
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call)
        {
            calls += call;
        }

        public void Invoke(T0 arg0)
        {
            calls?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; } = "";
    }

    public class Image : Component
    {
        public Sprite sprite { get; set; }
    }

    public class Button : Component
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public void OnPointerClick(EventSystems.BaseEventData eventData)
        {
            // Invokes onClick without the checks Unity makes that the button is active and
            // interactable.
            onClick.Invoke();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerDown,
        PointerUp
    }

    public class BaseEventData
    {
    }

    public class EventTrigger : Component
    {
        public List<Entry> triggers { get; set; } = new List<Entry>();

        public void OnPointerDown(BaseEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        public void OnPointerUp(BaseEventData eventData)
        {
            Execute(EventTriggerType.PointerUp, eventData);
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.Where(entry => entry.eventID == id))
                entry.callback.Invoke(eventData);
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
        }
    }
}
