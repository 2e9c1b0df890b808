// Stand-in for UnityEngine rendering: plain holders (Renderer, Material, Shader, Texture, Camera, Light, ...) and Camera's world/viewport/screen conversion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
		public int maximumLOD;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
		public string[] shaderKeywords = new string[0];
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (var p in source.m_props) m_props[p.Key] = p.Value;
		}
		public bool HasProperty(string n) { return true; }
		T Get<T>(string n, T d) { object v; return m_props.TryGetValue(n, out v) && v is T t ? t : d; }
		public void SetColor(string n, Color c) { m_props[n] = c; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetFloat(string n, float f) { m_props[n] = f; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetInt(string n, int i) { m_props[n] = (float)i; }
		public int GetInt(string n) { return (int)Get(n, 0f); }
		public void SetVector(string n, Vector4 v) { m_props[n] = v; }
		public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
		public void SetTexture(string n, Texture t) { m_props[n] = t; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void EnableKeyword(string k) { shaderKeywords = shaderKeywords.Union(new[] { k }).ToArray(); }
		public void DisableKeyword(string k) { shaderKeywords = shaderKeywords.Where(x => x != k).ToArray(); }
		public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m.m_props) m_props[p.Key] = p.Value; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width = 2, height = 2;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
		public int anisoLevel;
	}
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }
		public Color GetPixel(int x, int y) { return Color.white; }
		public void SetPixel(int x, int y, Color c) { }
		public void Apply() { }
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public byte[] EncodeToPNG() { return new byte[0]; }
	}
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture active;
		public bool Create() { return true; }
		public void Release() { }
	}
	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
	}
	public class Font : Object
	{
		public Material material;
		public int fontSize;
		public bool dynamic = true;
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font { name = fontname, fontSize = size }; }
	}
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_materials;
		public int sortingOrder;
		public int sortingLayerID;
		public string sortingLayerName = "Default";
		public bool receiveShadows = true;
		public ShadowCastingMode shadowCastingMode;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material[] sharedMaterials { get { return m_materials ?? (m_materials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } }); } set { m_materials = value; } }
		public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { m_materials = new[] { value }; } }
		public Material[] materials { get { return sharedMaterials; } set { m_materials = value; } }
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform rootBone;
		public Transform[] bones = new Transform[0];
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}
	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public bool useWorldSpace = true;
		public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, value); } }
		[Obsolete] public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 p) { m_positions[index] = p; }
		public Vector3 GetPosition(int index) { return m_positions[index]; }
		public void SetPositions(Vector3[] positions) { m_positions = (Vector3[])positions.Clone(); }
		public int GetPositions(Vector3[] positions) { Array.Copy(m_positions, positions, Math.Min(positions.Length, m_positions.Length)); return m_positions.Length; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}
	public class TrailRenderer : Renderer
	{
		public float time = 5f, startWidth = 1f, endWidth = 1f;
		public void Clear() { }
	}

	public enum LightType { Spot, Directional, Point, Area }
	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f, range = 10f, spotAngle = 30f;
		public int cullingMask = -1;
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		public bool useOcclusionCulling = true;
		public bool allowHDR, allowMSAA;
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } set { } }
		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } set { } }

		public static Camera main { get { return allCameras.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")); } }
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		// viewport: x,y in 0..1 across the view, z the distance along the camera's forward axis
		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float halfH = orthographic ? orthographicSize : Math.Max(Math.Abs(p.z), 1e-6f) * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfW = halfH * aspect;
			return new Vector3(p.x / halfW * 0.5f + 0.5f, p.y / halfH * 0.5f + 0.5f, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float halfH = orthographic ? orthographicSize : v.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfW = halfH * aspect;
			var local = new Vector3((v.x - 0.5f) * 2f * halfW, (v.y - 0.5f) * 2f * halfH, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 world) { return ViewportToScreenPoint(WorldToViewportPoint(world)); }
		public Vector3 ScreenToWorldPoint(Vector3 screen) { return ViewportToWorldPoint(ScreenToViewportPoint(screen)); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
		public void Render() { }
		public void ResetAspect() { }
	}

	public static class Graphics { public static void Blit(Texture source, RenderTexture dest) { } }
	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawWireSphere(Vector3 c, float r) { }
		public static void DrawWireCube(Vector3 c, Vector3 s) { }
	}
}
