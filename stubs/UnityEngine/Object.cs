// Stand-in for Unity's engine (UnityEngine): objects, components and a scene that Engine.Step runs.
// Only what the game's scripts, the example and the tests call; no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }

    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        /// <summary>
        /// Unlike Unity, which also overloads == so that a destroyed object equals null, this stub
        /// only changes the bool test, so a destroyed object still compares unequal to null.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static GameObject Instantiate(GameObject original) => Engine.Enter(Engine.Clone(original), null);

        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Enter(Engine.Clone(original), parent);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Engine.Clone(original);
            copy.transform.localPosition = position;
            copy.transform.rotation = rotation;
            return Engine.Enter(copy, null);
        }

        public static void Destroy(GameObject obj)
        {
            // Removal happens at once here; Unity defers destruction until the end of the frame.
            obj.transform.SetParent(null);
            Engine.Remove(obj);
        }

        public static T FindFirstObjectByType<T>() => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) =>
            Engine.scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        // A prefab is an asset: it stays out of the scene until Instantiate copies it in.
        public GameObject(string name = "GameObject", bool prefab = false)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (!prefab)
            {
                inScene = true;
                Engine.scene.Add(this);
            }
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            // A blank scene: each empty serialized field of an engine type gets a blank child to hold it.
            foreach (var field in Engine.Fields(type))
            {
                if (field.IsDefined(typeof(SerializeField)) && field.GetValue(component) == null
                    && field.FieldType.IsSubclassOf(typeof(Component)) && field.FieldType.Assembly == typeof(Component).Assembly)
                {
                    // Unity leaves an unassigned serialized field null instead of creating a child
                    // for it.
                    var child = new GameObject(field.Name, !inScene);
                    child.transform.SetParent(transform);
                    field.SetValue(component, field.FieldType == typeof(Transform) ? child.transform : child.AddComponent(field.FieldType));
                }
            }
            if (inScene && activeInHierarchy && component is MonoBehaviour behaviour) Engine.Enable(behaviour);
            return component;
        }

        public void SetActive(bool value)
        {
            var wasActive = activeInHierarchy;
            activeSelf = value;
            // Nothing is called when an object is deactivated, unlike Unity, which sends
            // OnDisable.
            if (inScene && !wasActive && activeInHierarchy) Engine.Enable(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) => Engine.coroutines.Remove(coroutine);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        // A child moves with its parent.
        public Vector3 position
        {
            // Only the parent's position is added; Unity also applies the parent's rotation and
            // scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            var worldPosition = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal float resumeAt;

        internal void MoveNext()
        {
            if (!routine.MoveNext()) Engine.coroutines.Remove(this);
            else resumeAt = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
