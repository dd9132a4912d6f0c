// Stands in for the engine (Unity): scene objects, their components and transforms, plainly,
// with only what the game's scripts and the example's scene builder use.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Copies a GameObject with its components and children into the scene under parent; the
        /// copy is placed at position in the world and gets Awake and OnEnable once it is whole.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject copy = Copy(original as GameObject, parent);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = parent == null ? position : position - parent.position;
            copy.transform.localRotation = rotation;
            Engine.Enable(copy);
            return copy as T;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Skip(1))
            {
                copy.Attach(component.Clone());
            }
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Removes a GameObject, its children, their coroutines and invokes at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.doomed.Add((GameObject)obj);
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool isAsset, destroyed;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.scene.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            Engine.Created(component as MonoBehaviour);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Activating gives the behaviours that become active Awake (the first time) and OnEnable;
        /// deactivating stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
            {
                Engine.Enable(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                foreach (MonoBehaviour behaviour in Engine.Behaviours(this))
                {
                    behaviour.routines.Clear();
                }
            }
        }

        /// <summary>
        /// Finds the first active scene object with the tag, in creation order.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return Engine.scene.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }
    }

    public enum Space {World, Self}

    /// <summary>
    /// Position is the parent's position plus localPosition; rotation is kept as Euler angles.
    /// Enumerating a transform gives its children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            Vector3 angles = localRotation.eulerAngles;
            localRotation = Quaternion.Euler(angles.x + xAngle, angles.y + yAngle, angles.z + zAngle);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }
}
