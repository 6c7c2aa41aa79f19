// Plain stand-in for the Unity engine: objects, components and the transform hierarchy, with only
// the members that the project's scripts, the example and the tests call. No physics, no renderer.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Clones a GameObject with its components and children.
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject clones here, and a component argument throws. Unity instead clones
            // the component's whole object.
            return (T)(Object)(original as GameObject).Clone();
        }

        // Takes a GameObject and its children out of the scene, and off their parents, at once.
        public static void Destroy(Object obj)
        {
            // The object goes at once and no OnDestroy is called. Unity destroys after the current
            // frame's update and calls OnDestroy. A component passed here throws, where Unity
            // removes just that component.
            GameObject go = obj as GameObject;
            GameObject.live.Remove(go);
            foreach (Transform child in go.transform.Children())
                Destroy(child.gameObject);
            go.transform.parent = null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        readonly List<Component> components = new List<Component>();

        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        /// <summary>
        /// No OnEnable or OnDisable is called, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        internal bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake is not called on the new component, unlike Unity, which calls it at once on an
            // active object.
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            return components.Find(c => type.IsInstanceOfType(c));
        }

        public static GameObject Find(string name)
        {
            return live.Find(go => go.name == name && go.activeInHierarchy);
        }

        // Calls the method on every enabled MonoBehaviour of this active object and its children,
        // as the player loop does: an exception is logged and the rest still run.
        public void BroadcastMessage(string method)
        {
            if (!activeSelf) return;
            Call(method);
            foreach (Transform child in transform.Children())
                child.gameObject.BroadcastMessage(method);
        }

        // Calls the method on this object's enabled scripts only.
        internal void Call(string method)
        {
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.enabled) continue;
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m == null) continue;
                    try { m.Invoke(c, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            }
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component cc = c.Copy();
                cc.gameObject = copy;
                copy.components.Add(cc);
            }
            foreach (Transform child in transform.Children())
                child.gameObject.Clone().transform.parent = copy.transform;
            return copy;
        }
    }

    public class Transform : Component
    {
        Transform mParent;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // Setting the parent keeps the local values.
        public Transform parent
        {
            get { return mParent; }
            set
            {
                // Unity keeps the world position instead.
                mParent?.children.Remove(this);
                mParent = value;
                value?.children.Add(this);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public Transform Find(string n) { return children.Find(c => c.gameObject.name == n); }
        internal Transform[] Children() { return children.ToArray(); }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            return parent == null ? v : parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parent != null) p = parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        // Turns the forward axis towards the point, keeping the world up.
        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }
    }
}
