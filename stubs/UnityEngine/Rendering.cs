// Stand-in for the Unity engine: cameras, renderers, lights, canvases and particles; nothing is drawn, the state set is kept.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

    public sealed class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>
        /// Aspect is read from Screen once, when the camera is made, and later screen changes leave
        /// it as it was. Unity derives it from the viewport until a value is set.
        /// </summary>
        public float aspect { get; set; } = Screen.width / (float)Screen.height;
        public bool hdr { get; set; }
        public bool useOcclusionCulling { get; set; } = true;

        // A fixed projection: orthographic, or perspective along the camera's forward axis; z is the depth.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographic ? orthographicSize : Math.Max(local.z, 1e-4f) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(0.5f + local.x / (halfH * aspect * 2), 0.5f + local.y / (halfH * 2), local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float z = position.z;
            float halfH = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((position.x / Screen.width - 0.5f) * halfH * aspect * 2, (position.y / Screen.height - 0.5f) * halfH * 2, z);
            return transform.position + transform.rotation * local;
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return orthographic ? new Ray(near, transform.forward) : new Ray(transform.position, near - transform.position);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity is true only while some camera renders the object; here it is just enabled and
        /// active.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        /// <summary>
        /// Always a zero-size box at the pivot; Unity gives the world bounds of the drawn geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Material sharedMaterial { get; set; }
        public Material material
        {
            // Unity's material getter hands back a per-renderer copy of the shared material. Here
            // a set shared material is itself returned and edits reach every user of it.
            get => sharedMaterial ?? (sharedMaterial = new Material((Shader)null) { name = "Default-Material (Instance)" });
            set => sharedMaterial = value;
        }
        public int sortingOrder { get; set; }
    }

    public enum LightType { Spot = 0, Point = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1 }

    public sealed class Canvas : Behaviour
    {
        RenderMode m_mode;
        Camera m_camera;
        float m_distance = 100f;
        public RenderMode renderMode { get => m_mode; set { m_mode = value; Place(); } }
        public Camera worldCamera { get => m_camera; set { m_camera = value; Place(); } }
        public float planeDistance { get => m_distance; set { m_distance = value; Place(); } }
        // A screen space camera canvas sits planeDistance in front of its camera, as Unity places it.
        void Place()
        {
            if (m_mode != RenderMode.ScreenSpaceCamera || m_camera == null) return;
            transform.position = m_camera.transform.position + m_camera.transform.forward * m_distance;
            transform.rotation = m_camera.transform.rotation;
        }
        public bool pixelPerfect { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
        float m_alpha = 1f;
        public void SetAlpha(float alpha) { m_alpha = alpha; }
        public float GetAlpha() => m_alpha;
    }

    public sealed class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            internal ParticleSystem m_system;
            public bool enabled { get => m_system.m_emissionEnabled; set => m_system.m_emissionEnabled = value; }
        }
        bool m_emissionEnabled = true;
        public EmissionModule emission => new EmissionModule { m_system = this };
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane));
            localPoint = rect.InverseTransformPoint(world);
            // Always succeeds; Unity intersects the screen ray with the rect's plane and returns
            // false when it misses.
            return true;
        }
    }
}
