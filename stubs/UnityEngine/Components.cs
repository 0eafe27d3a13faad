// Stand-in for the Unity engine (written for this project, no engine runs here): camera, physics, animation,
// and the rendering, particle and audio components, which only hold their state (nothing is drawn or heard).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        /// <summary>The first active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return EngineHost.SceneObjects
                    .Where(cur => cur.tag == "MainCamera" && cur.activeInHierarchy)
                    .Select(cur => cur.GetComponent<Camera>())
                    .FirstOrDefault(cur => cur != null && cur.enabled);
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Always projects orthographically, whatever orthographic says, and ignores the camera's
        /// rotation and viewport, while Unity uses the camera's full projection, so a perspective
        /// camera maps screen points differently there.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var center = transform.position;
            return new Vector3(
                center.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                center.y + (position.y / Screen.height * 2 - 1) * orthographicSize,
                center.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var center = transform.position;
            return new Vector3(
                ((position.x - center.x) / (orthographicSize * aspect) + 1) * 0.5f * Screen.width,
                ((position.y - center.y) / orthographicSize + 1) * 0.5f * Screen.height,
                position.z - center.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public class Collider2D : Component
    {
        public bool enabled = true;

        internal virtual bool Contains(Vector2 point) { return false; }

        internal virtual Bounds Box { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = Vector2.one;

        internal override Bounds Box
        {
            get
            {
                var scale = transform.lossyScale;
                var box = new Bounds(transform.TransformPoint(offset), new Vector3(size.x * scale.x, size.y * scale.y, float.MaxValue));
                return box;
            }
        }

        internal override bool Contains(Vector2 point)
        {
            var box = Box;
            return point.x >= box.min.x && point.x <= box.max.x && point.y >= box.min.y && point.y <= box.max.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public Vector2 offset;
        public float radius = 0.5f;

        private float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        internal override Bounds Box
        {
            get { return new Bounds(transform.TransformPoint(offset), new Vector3(WorldRadius * 2, WorldRadius * 2, float.MaxValue)); }
        }

        internal override bool Contains(Vector2 point)
        {
            return Vector2.Distance(point, transform.TransformPoint(offset)) <= WorldRadius;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        /// <summary>The nearest active collider box that the ray enters.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            var dir = direction.normalized;
            var best = float.MaxValue;
            // Each collider is tested as the axis-aligned box of its bounds, so a rotated box is
            // hit as its enclosing box, while Unity tests the collider's own shape.
            foreach (var collider in ActiveComponents<Collider>().Where(cur => cur.enabled))
            {
                var distance = collider.bounds.IntersectRay(origin, dir);
                if (distance.HasValue && distance.Value < best)
                {
                    best = distance.Value;
                    hitInfo = new RaycastHit { point = origin + dir * best, distance = best, collider = collider };
                }
            }
            return hitInfo.collider != null;
        }

        internal static IEnumerable<T> ActiveComponents<T>()
        {
            return EngineHost.SceneObjects.Where(cur => cur.activeInHierarchy).SelectMany(cur => cur.components.OfType<T>());
        }
    }

    public static class Physics2D
    {
        /// <summary>A zero direction tests the point itself; otherwise the ray's first collider.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var best = float.MaxValue;
            var result = new RaycastHit2D();
            foreach (var collider in Physics.ActiveComponents<Collider2D>().Where(cur => cur.enabled))
            {
                if (direction == Vector2.zero)
                {
                    if (collider.Contains(origin))
                    {
                        return new RaycastHit2D { point = origin, collider = collider };
                    }
                    continue;
                }
                var dir = direction.normalized;
                // Rays test each collider's axis-aligned box, so a circle collider is hit as its
                // bounding square, while Unity tests the circle itself.
                var box = collider.Box;
                box.center = new Vector3(box.center.x, box.center.y, 0);
                var distance = box.IntersectRay(origin, dir);
                if (distance.HasValue && distance.Value < best)
                {
                    best = distance.Value;
                    result = new RaycastHit2D { point = origin + dir * best, collider = collider };
                }
            }
            return result;
        }
    }

    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    /// <summary>Moves its object by the forces added to it; no gravity, no collisions, no spin.</summary>
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public Vector3 velocity;
        [NonSerialized] private Vector3 _force;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    _force += force;
                    break;
                case ForceMode.Acceleration:
                    _force += force * mass;
                    break;
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                default:
                    velocity += force;
                    break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

        /// <summary>
        /// Runs once per rendered frame with scaled deltaTime, while Unity integrates rigidbodies
        /// in fixed physics steps, so results here depend on the frame length.
        /// </summary>
        private void Update()
        {
            var dt = Time.deltaTime;
            velocity += _force / mass * dt;
            velocity = velocity * (1f / (1f + drag * dt));
            _force = Vector3.zero;
            transform.position += velocity * dt;
        }
    }

    [Serializable]
    internal class AnimatorState
    {
        public string trigger;
        public float length;
        public string eventMethod;
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    /// <summary>
    /// Each trigger enters a state of a given length; a state's animation event (a method name) is sent to the object
    /// once its length has passed in scaled time. The state without a trigger is entered on enable.
    /// </summary>
    public class Animator : Behaviour
    {
        private List<AnimatorState> _states = new List<AnimatorState>();
        [NonSerialized] private AnimatorState _current;
        [NonSerialized] private float _time;
        [NonSerialized] private bool _eventPending;

        public void AddState(string trigger, float length, string eventMethod = null)
        {
            _states.Add(new AnimatorState { trigger = trigger, length = length, eventMethod = eventMethod });
        }

        public void SetTrigger(string name)
        {
            var state = _states.FirstOrDefault(cur => cur.trigger == name);
            if (state != null && isActiveAndEnabled)
            {
                Enter(state);
            }
        }

        /// <summary>
        /// layerIndex is ignored, so the one state sequence stands for every layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = _current != null ? _current.length : 0 };
        }

        private void Enter(AnimatorState state)
        {
            _current = state;
            _time = 0;
            _eventPending = state != null && state.eventMethod != null;
        }

        private void OnEnable() { Enter(_states.FirstOrDefault(cur => cur.trigger == null)); }

        private void Update()
        {
            if (!_eventPending)
            {
                return;
            }
            _time += Time.deltaTime;
            if (_time >= _current.length)
            {
                _eventPending = false;
                gameObject.SendMessage(_current.eventMethod);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float duration = 1f;
        [NonSerialized] private bool _stopped;
        [NonSerialized] internal bool emissionEnabled = true;
        [NonSerialized] private float _time;

        /// <summary>
        /// Always 0, unlike Unity, which counts the live particles.
        /// </summary>
        public int particleCount { get { return 0; } }
        /// <summary>
        /// Changes only through Simulate, while in Unity it also advances as the system plays.
        /// </summary>
        public float time { get { return _time; } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { _stopped = false; }
        public void Stop() { _stopped = true; }
        /// <summary>
        /// Reflects only Play and Stop, while in Unity a stopped system stays alive until its
        /// remaining particles die.
        /// </summary>
        public bool IsAlive() { return !_stopped; }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            _time = restart ? t : _time + t;
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) { _system = system; }

            public bool enabled { get { return _system.emissionEnabled; } set { _system.emissionEnabled = value; } }
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] private Material _material;

        public Material sharedMaterial
        {
            get { return sharedMaterials.FirstOrDefault(); }
            set { sharedMaterials = new[] { value }; }
        }

        /// <summary>The renderer's own copy of its first material.</summary>
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                }
                return _material;
            }
            set { _material = value; }
        }

        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new shader for any name, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            color = source.color;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Shader shader { get; set; }
        public Color color { get; set; }

        public void SetTexture(string name, Texture value) { _properties[name] = value; }
        /// <summary>
        /// Values set by name are only stored, so setting "_Color" here leaves color unchanged,
        /// unlike Unity's built-in pipeline, where color is that property.
        /// </summary>
        public void SetColor(string name, Color value) { _properties[name] = value; }
    }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class TextMesh : Component
    {
        public string text;
        public float characterSize = 1f;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        [NonSerialized] private bool _playing;

        /// <summary>
        /// Stays true after Play until Pause or Stop, because no clip is ever played, while in
        /// Unity it turns false when the clip ends.
        /// </summary>
        public bool isPlaying { get { return _playing; } }

        public void Play() { _playing = true; }
        public void Pause() { _playing = false; }
        public void Stop() { _playing = false; }
    }
}
