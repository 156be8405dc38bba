// Stand-in for the Unity engine: the sprite, physics, camera, animation, sound and UI parts that
// the scripts call, each doing its work plainly; art is a blank sprite of a given size.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite
    {
        public Bounds bounds;

        public Sprite(float width, float height)
        {
            bounds.size = new Vector3(width, height, 0);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingLayerID;

        /// <summary>
        /// Centred on the object with the sprite's size, ignoring scale and pivot, unlike Unity's
        /// renderer bounds.
        /// </summary>
        public Bounds bounds => new Bounds { center = transform.position, size = sprite.bounds.size };
    }

    public static class SortingLayer
    {
        static readonly Dictionary<string, int> m_Ids = new Dictionary<string, int>();

        public static int NameToID(string name)
        {
            int id;
            if (!m_Ids.TryGetValue(name, out id)) m_Ids[name] = id = m_Ids.Count + 1;
            return id;
        }
    }

    public class BoxCollider2D : Component
    {
        public Vector2 size;
    }

    public struct RaycastHit2D
    {
        public BoxCollider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The nearest box that the ray meets within distance; a ray that starts inside a box hits
        /// at its origin.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            var hit = new RaycastHit2D();
            var length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            float dx = direction.x / length, dy = direction.y / length, nearest = distance;
            foreach (var box in Engine.Live<BoxCollider2D>())
            {
                var centre = box.transform.position;
                float near = 0, far = nearest;
                if (Slab(origin.x, dx, centre.x, box.size.x * 0.5f, ref near, ref far)
                    && Slab(origin.y, dy, centre.y, box.size.y * 0.5f, ref near, ref far))
                {
                    nearest = near;
                    hit = new RaycastHit2D { collider = box, point = new Vector2(origin.x + dx * near, origin.y + dy * near) };
                }
            }
            return hit;
        }

        static bool Slab(float origin, float direction, float centre, float half, ref float near, ref float far)
        {
            if (direction == 0) return Math.Abs(origin - centre) <= half;
            float t1 = (centre - half - origin) / direction, t2 = (centre + half - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public class Camera : Component
    {
        public float orthographicSize;
        public float aspect;

        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
    }

    public class Animator : Component
    {
        HashSet<string> m_Set = new HashSet<string>();

        public void SetBool(string name, bool value)
        {
            if (value) m_Set.Add(name); else m_Set.Remove(name);
            Engine.Log($"{gameObject.name} animator {name} = {value}");
        }

        /// <summary>
        /// A trigger stays set for good here, where Unity clears one when a transition consumes it.
        /// </summary>
        public void SetTrigger(string name)
        {
            m_Set.Add(name);
            Engine.Log($"{gameObject.name} animator {name}");
        }

        /// <summary>
        /// True once the bool or trigger has been set.
        /// </summary>
        public bool GetBool(string name)
        {
            return m_Set.Contains(name);
        }

        internal override Component Clone()
        {
            var copy = (Animator)base.Clone();
            copy.m_Set = new HashSet<string>(m_Set);
            return copy;
        }
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Nothing stops it by itself here; in Unity isPlaying turns false when a clip that does
        /// not loop ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Engine.Log(gameObject.name + " plays");
        }

        public void Stop()
        {
            if (isPlaying) Engine.Log(gameObject.name + " stops");
            isPlaying = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                // A fixed 0..1 range, where Unity's Slider clamps to its minValue and maxValue.
                m_Value = Math.Clamp(value, 0f, 1f);
                Engine.Log($"{gameObject.name} value {m_Value:0.00}");
            }
        }
    }
}
