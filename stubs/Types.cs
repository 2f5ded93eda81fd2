// Stand-in for Unity's value types and built-in components (UnityEngine): vectors, quaternions,
// colours, transforms, the camera, and renderer, audio, animator, texture and 2D physics types,
// which only hold the values set on them (no renderer, audio or solver here); see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Vectors, quaternions and Mathf are plain float math. Transform composes its local position,
    /// rotation and scale up the parent chain, which its own child lists keep. The components only
    /// hold what is set on them until host code acts on them, such as Rigidbody2D.Simulate or a
    /// callback posted through Engine.Post.
    /// </summary>
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 left => new Vector2(-1, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 Reflect(Vector2 direction, Vector2 normal) =>
            -2f * (direction.x * normal.x + direction.y * normal.y) * normal + direction;

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public void Normalize() => this = normalized;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        /// <summary>Equal within 1e-5, as in Unity.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var diff = target - current;
            float distance = diff.magnitude;
            return distance <= maxDistanceDelta || distance == 0 ? target : current + diff / distance * maxDistanceDelta;
        }

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            float half = degrees * Mathf.Deg2Rad / 2, s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        /// <summary>Unity's order: z first, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        public static Quaternion Euler(Vector3 angles) => Euler(angles.x, angles.y, angles.z);

        public Vector3 eulerAngles
        {
            get
            {
                float sx = Mathf.Clamp(2 * (w * x - y * z), -1, 1);
                return new Vector3(Wrap((float)Math.Asin(sx) * Mathf.Rad2Deg),
                    Wrap(Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)) * Mathf.Rad2Deg),
                    Wrap(Mathf.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)) * Mathf.Rad2Deg));
            }
        }

        static float Wrap(float degrees)
        {
            degrees %= 360;
            if (degrees < 0)
                degrees += 360;
            return degrees >= 359.9999f ? 0 : degrees;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static float Angle(Quaternion a, Quaternion b) =>
            (float)Math.Acos(Math.Min(Math.Abs(Dot(a, b)), 1f)) * 2 * Mathf.Rad2Deg;

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle < 1e-3f)
                return to;
            float t = Math.Min(1f, maxDegreesDelta / angle);
            float dot = Dot(from, to), sign = dot < 0 ? -1 : 1;
            dot = Math.Abs(dot);
            float theta = (float)Math.Acos(Math.Min(dot, 1f)), sin = (float)Math.Sin(theta);
            float a = (float)Math.Sin((1 - t) * theta) / sin, b = sign * (float)Math.Sin(t * theta) / sin;
            return new Quaternion(a * from.x + b * to.x, a * from.y + b * to.y, a * from.z + b * to.z, a * from.w + b * to.w);
        }

        /// <summary>The rotation whose z axis is forward and whose y axis leans to upwards.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var f = forward.normalized;
            var r = Vector3.Cross(upwards, f).normalized;
            if (r.sqrMagnitude < 1e-10f)
                return identity;
            var u = Vector3.Cross(f, r);
            float trace = r.x + u.y + f.z;
            if (trace > 0)
            {
                float s = (float)Math.Sqrt(trace + 1) * 2;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
                return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
                return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float sz = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
            return new Quaternion((f.x + r.z) / sz, (f.y + u.z) / sz, sz / 4, (r.y - u.x) / sz);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color cyan => new Color(0, 1, 1);

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
        public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0, length);
    }

    /// <summary>The device's screen: $SCREEN as WIDTHxHEIGHT, default 1080x1920.</summary>
    public static class Screen
    {
        /// <summary>
        /// Parsed again on each read, and a value without a number on each side of an x throws
        /// there; Unity's Screen reads the display.
        /// </summary>
        static int[] Size => (Environment.GetEnvironmentVariable("SCREEN") is string s && s != "" ? s : "1080x1920").Split('x').Select(int.Parse).ToArray();

        public static int width => Size[0];
        public static int height => Size[1];
    }

    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Transform parent => _parent;

        public Transform root => _parent == null ? this : _parent.root;

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var position = this.position;
            var rotation = this.rotation;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            // Only position and rotation are restored; Unity also changes localScale so the world
            // scale stays.
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
            }
        }

        internal void MoveTo(Transform other)
        {
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
            other._parent = _parent;
            other.children = children;
            if (_parent != null)
                _parent.children[_parent.children.IndexOf(this)] = other;
            foreach (var child in children)
                child._parent = other;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => _parent == null ? m_LocalPosition : _parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation;
            set => m_LocalRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = _parent == null ? point : _parent.InverseTransformPoint(point);
            var v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(v.x / m_LocalScale.x, v.y / m_LocalScale.y, v.z / m_LocalScale.z);
        }

        /// <summary>A child by name or path ("Net", "Rim/Left"), inactive ones included.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Taken straight from localPosition; in Unity it is measured from the anchors and matches
        /// localPosition only for some anchor and pivot settings.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta;
    }

    /// <summary>An orthographic camera; aspect follows the screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main =>
            Engine.Objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                c.y + (position.y / Screen.height * 2 - 1) * orthographicSize, c.z + position.z);
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { RGBA32, DXT1 }

    public class Texture2D : Texture
    {
        internal byte[] data;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// Format and mipChain are ignored here; Unity allocates the texture in that format, with
        /// mipmaps when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public float pixelsPerUnit = 100;
        public Vector2 pivot;

        /// <summary>
        /// The rect is ignored and pivot is kept as passed; Unity cuts the sprite from that rect of
        /// the texture and reports pivot in pixels, not normalized.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture.name };
    }

    public class Material : Object
    {
        Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) => _values[name] = value;

        public void SetFloat(string name, float value) => _values[name] = value;

        /// <summary>
        /// A value set by name lands under a different key from one set by ID, so GetFloat(int)
        /// never sees it; in Unity both reach the same property.
        /// </summary>
        public void SetFloat(int nameID, float value) => _values["#" + nameID] = value;

        public float GetFloat(int nameID) => _values.TryGetValue("#" + nameID, out var v) ? (float)v : 0f;
    }

    [Serializable]
    public class Gradient
    {
        public Color[] colors = new Color[0];
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Linear between its keys; an empty curve is 0.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1, 1);
    }

    public class TrailRenderer : Renderer
    {
        public float time;
        public Gradient colorGradient;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public IReadOnlyDictionary<string, object> parameters => _parameters;

        /// <summary>
        /// The trigger stays true; Unity clears it once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => _parameters[name] = true;

        public void SetBool(string name, bool value) => _parameters[name] = value;

        public void SetFloat(string name, float value) => _parameters[name] = value;

        public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && v is bool b && b;

        public float GetFloat(string name) => _parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        /// <summary>
        /// Stays true after Play until Pause or Stop, even with no clip or once a non-looping clip
        /// would have ended; Unity turns it false then.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;

        public void Stop() => isPlaying = false;
    }

    public enum ForceMode2D { Force, Impulse }

    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
    }

    /// <summary>No solver: an impulse adds to the velocity, gravity pulls each frame and the
    /// body moves. Contacts are reported by the host.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public CollisionDetectionMode2D collisionDetectionMode;

        /// <summary>
        /// There is no mass here, so the body acts as if it weighed 1; Unity divides the force by
        /// the mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;

        internal void Simulate(float dt)
        {
            velocity += Physics2D.gravity * dt;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public class Collider2D : Behaviour { }

    public class Collision2D
    {
        public Collider2D collider;

        public GameObject gameObject => collider.gameObject;
    }

    /// <summary>No network here: reads the URL's host and path as a file under
    /// $GAME_DATA_DIR/www/, done on a later frame; with no such file its error is set.</summary>
    public class WWW : IDisposable
    {
        bool _done;
        byte[] _bytes;

        public string error { get; private set; }

        public bool isDone => _done;

        public WWW(string url)
        {
            var uri = new Uri(url);
            var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            var file = string.IsNullOrEmpty(dir) ? null : System.IO.Path.Combine(dir, "www", uri.Host + uri.AbsolutePath);
            Engine.Post(() =>
            {
                if (file != null && System.IO.File.Exists(file))
                    _bytes = System.IO.File.ReadAllBytes(file);
                else
                    error = "not found: " + url;
                _done = true;
            });
        }

        public void Dispose() => _bytes = null;

        /// <summary>Takes the image's size from its PNG header.</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            // The bytes stay undecoded, and anything not PNG keeps the texture's old size; Unity
            // decodes PNG or JPG into pixels.
            texture.data = _bytes;
            if (_bytes != null && _bytes.Length > 24 && _bytes[1] == 'P' && _bytes[2] == 'N' && _bytes[3] == 'G')
            {
                texture.width = _bytes[16] << 24 | _bytes[17] << 16 | _bytes[18] << 8 | _bytes[19];
                texture.height = _bytes[20] << 24 | _bytes[21] << 16 | _bytes[22] << 8 | _bytes[23];
            }
        }
    }
}
