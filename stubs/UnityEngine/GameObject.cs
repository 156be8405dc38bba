// Stand-in for the Unity engine: objects, components, transforms and behaviours, with
// Instantiate's copy and SendMessage's call by name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Copies the object with its components and children under parent, keeping its local
        /// position; fields that pointed into the original point into the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Copy(original, map);
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(c), mapped;
                        if (value != null && map.TryGetValue(value, out mapped)) field.SetValue(c, mapped);
                    }
            }
            Engine.Log($"{copy.name} made at {copy.transform.position}");
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.localPosition = original.transform.localPosition;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.m_Components.Where(c => !(c is Transform)))
            {
                // A shallow copy: a list field is shared with the original, where Unity's
                // Instantiate gives the copy its own serialized lists.
                var k = c.Clone();
                k.m_GameObject = copy;
                copy.m_Components.Add(k);
                map[c] = k;
            }
            foreach (var child in original.transform.m_Children)
                Copy(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.m_Objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => !m_Destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            activeSelf = value;
            Engine.Log(name + (value ? " shown" : " hidden"));
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            c.m_GameObject = this;
            m_Components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            // Names are matched whole; Unity's Find also reads a slash as a path through the
            // hierarchy.
            return Engine.m_Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag never set gives null here, where Unity throws for a tag not defined in the
            // project.
            return Engine.m_Objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }

        /// <summary>
        /// Calls the method by name on every component that has it, as a button or an animation
        /// event does.
        /// </summary>
        public void SendMessage(string methodName)
        {
            var received = false;
            foreach (var c in m_Components.ToList())
                received |= Engine.Call(c, methodName);
            if (!received) Engine.Log($"SendMessage {methodName} has no receiver on {name}");
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    /// <summary>
    /// Position only: the parent's position plus the local one, with no rotation or scale.
    /// </summary>
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Transform parent => m_Parent;

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        /// <summary>
        /// Moves under parent, keeping the local position.
        /// </summary>
        public void SetParent(Transform parent)
        {
            // Unity's SetParent with one argument keeps the world position instead.
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            return position - this.position;
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            // The routine is not tied to this behaviour: it keeps running when the object is
            // hidden, where Unity stops a behaviour's coroutines when its object is deactivated.
            Engine.StartCoroutine(routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
