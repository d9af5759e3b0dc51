// Stand-in for the Unity engine: the built-in components that src/ uses. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        private Vector2 force;

        public Vector2 linearVelocity;
        public float linearDamping;
        public bool simulated = true;

        public void AddForce(Vector2 value) => force += value;

        // One physics step: forces join the velocity, damping slows it and the body moves by it.
        internal void Step(float deltaTime)
        {
            // Unlike Unity, where a Rigidbody2D falls under gravity by default and its physics
            // resolves collisions, this step adds no gravity and passes through other colliders;
            // contacts come only from EngineLoop.Collide.
            linearVelocity = (linearVelocity + force * deltaTime) / (1f + linearDamping * deltaTime);
            force = Vector2.zero;
            transform.position += (Vector3)(linearVelocity * deltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public virtual Bounds bounds => new Bounds();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        public override Bounds bounds => new Bounds
        {
            size = new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y, 0f)
        };
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        private readonly Vector2 point;

        internal Collision2D(GameObject other, Collider2D otherCollider, Vector2 point)
        {
            gameObject = other;
            collider = otherCollider;
            this.point = point;
        }

        public GameObject gameObject { get; }

        public Collider2D collider { get; }

        public Transform transform => gameObject.transform;

        public int contactCount => 1;

        public ContactPoint2D GetContact(int index) => new ContactPoint2D { point = point };
    }

    public class Material
    {
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        private Material ownMaterial;

        public bool enabled = true;

        public Material material => ownMaterial ??= new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingLayerID;
        public int sortingOrder;
    }

    public class Sprite : Object
    {
    }

    public class Camera : Behaviour
    {
        public static Camera main => System.Array.Find(FindObjectsOfType<Camera>(), c => c.CompareTag("MainCamera"));
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, int> integers = new Dictionary<int, int>();

        /// <summary>
        /// The state last played or triggered, for a host to read.
        /// </summary>
        public string State;

        /// <summary>
        /// Unity's StringToHash gives the same number for a name in every run, while
        /// string.GetHashCode on .NET Core can change between processes.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        public void SetInteger(int id, int value) => integers[id] = value;

        public int GetInteger(int id) => integers.TryGetValue(id, out int value) ? value : 0;

        public void SetTrigger(string name) => State = name;

        public void Play(string stateName) => State = stateName;

        /// <summary>
        /// Unity's Animator.Update evaluates the animator by deltaTime; this stub's does nothing.
        /// </summary>
        public void Update(float deltaTime)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;
        public bool loop;
        public float spatialBlend;
        public float dopplerLevel = 1f;
        public AudioClip clip;

        /// <summary>
        /// Each clip played with its volume, for a host to read.
        /// </summary>
        public readonly List<(AudioClip clip, float volume)> Played = new List<(AudioClip, float)>();

        public void Play() => Played.Add((clip, 1f));

        public void PlayOneShot(AudioClip oneShot, float volumeScale) => Played.Add((oneShot, volumeScale));
    }

    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
