// Stand-in for Unity's engine (headless, no Unity): cameras (real perspective projection),
// renderers, meshes, materials, particles, colliders, animation and audio. They keep their values;
// nothing is drawn or played.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Keeps engine rendering, particle, collider, animation and audio values in memory without
    /// drawing or playing anything. Cameras project between world and screen through a perspective
    /// model built from the vertical field of view and the screen size.
    /// </summary>
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2 }
}

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;

        public Camera()
        {
            lock (s_All) s_All.Add(this);
        }


        // The first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                // Tags are not checked here, unlike Unity, which looks for an enabled camera
                // tagged MainCamera; the first match in creation order wins.
                lock (s_All)
                {
                    s_All.RemoveAll(c => c.m_Destroyed);
                    foreach (var c in s_All)
                        if (c.enabled && c.m_GameObject != null && c.m_GameObject.IsLive) return c;
                }
                return null;
            }
        }

        // Pixels per unit of (x / z) in camera space: the vertical field of view spans the screen height.
        float Focal => Screen.height / 2f / (float)Math.Tan(m_FieldOfView * Math.PI / 360.0);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float z = Math.Abs(local.z) < 1e-6f ? (local.z < 0 ? -1e-6f : 1e-6f) : local.z;
            float f = Focal;
            return new Vector3(Screen.width / 2f + local.x * f / z, Screen.height / 2f + local.y * f / z, local.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var t = transform;
            float f = Focal;
            var local = new Vector3((pos.x - Screen.width / 2f) / f, (pos.y - Screen.height / 2f) / f, 1f);
            var rot = t.rotation;
            return new Ray(t.position + rot * (local * m_NearClipPlane), rot * local);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_SharedMaterial;
        [NonSerialized] MaterialPropertyBlock m_Block;

        public Material sharedMaterial { get => m_SharedMaterial; set => m_SharedMaterial = value; }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Clear();
            if (m_Block != null)
                foreach (var pair in m_Block.m_Values) properties.m_Values[pair.Key] = pair.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_Block = null;
                return;
            }
            m_Block = new MaterialPropertyBlock();
            foreach (var pair in properties.m_Values) m_Block.m_Values[pair.Key] = pair.Value;
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_SharedMesh;
        public Mesh sharedMesh { get => m_SharedMesh; set => m_SharedMesh = value; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public void SetColor(int nameID, Color value) => m_Values[nameID] = value;
        public void SetFloat(int nameID, float value) => m_Values[nameID] = value;
        public void Clear() => m_Values.Clear();
    }

    public static class Graphics
    {
        /// <summary>
        /// The body is empty, so nothing is drawn, unlike Unity, which renders the given instances.
        /// </summary>
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count,
            MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows, int layer, Camera camera,
            LightProbeUsage lightProbeUsage, LightProbeProxyVolume lightProbeProxyVolume)
        { }
    }

    public sealed class Mesh : Object { }
    public class Material : Object { }
    public class Texture : Object { }
    public sealed class Texture2D : Texture { }
    public sealed class AudioClip : Object { }
    public sealed class LightProbeProxyVolume : Behaviour { }

    public sealed class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; internal set; }
        public override string ToString() => text;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_StartLifetime = 5f;
        [NonSerialized] bool m_Playing;

        public bool isPlaying => m_Playing;
        public MainModule main => new MainModule(this);

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps.m_Playing = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // stopBehavior is ignored and only the playing flag is cleared, whereas in Unity
            // StopEmittingAndClear also removes the particles already alive.
            foreach (var ps in Systems(withChildren)) ps.m_Playing = false;
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }

            public MinMaxCurve startLifetime
            {
                get => new MinMaxCurve(m_System.m_StartLifetime);
                set => m_System.m_StartLifetime = value.constant;
            }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public class Collider : Component { }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
    }

    public sealed class Animator : Behaviour { }

    public sealed class AnimationClip : Object
    {
        [SerializeField] float m_Length = 1f;
        [SerializeField] bool m_IsLooping;

        public float length => m_Length;
        public bool isLooping => m_IsLooping;
    }

    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public struct Keyframe
    {
        [JsonProperty] public float time;
        [JsonProperty] public float value;
        [JsonProperty] public float inTangent;
        [JsonProperty] public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class AnimationCurve
    {
        [JsonProperty] public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) =>
            new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));

        // Cubic Hermite between keys, clamped outside them.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            var last = keys[keys.Length - 1];
            if (time >= last.time) return last.value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                var a = keys[i];
                var b = keys[i + 1];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0) return b.value;
                float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                    + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return last.value;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        /// <summary>
        /// The body is empty, so no sound plays, unlike Unity, which plays the clip scaled by
        /// volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}
