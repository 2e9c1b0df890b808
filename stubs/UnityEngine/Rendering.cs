// Stand-in for UnityEngine rendering: plain holders (Renderer, Material, Shader, Texture, Camera, ...) and Camera's world/viewport/screen conversion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new Shader carrying the given name in this stub, unlike Unity, where a
		/// name that matches no shader gives null.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (var p in source.m_props) m_props[p.Key] = p.Value;
		}
		T Get<T>(string n, T d) { object v; return m_props.TryGetValue(n, out v) && v is T t ? t : d; }
		public void SetColor(string n, Color c) { m_props[n] = c; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetFloat(string n, float f) { m_props[n] = f; }
	}

	public class Texture : Object
	{
		public int width = 2, height = 2;
	}
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Any non-empty array counts as success here and nothing is decoded, so width and height
		/// stay as they were; Unity decodes PNG or JPG data and resizes the texture to the image.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
	}
	public class Font : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_materials;
		public Material[] sharedMaterials { get { return m_materials ?? (m_materials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } }); } set { m_materials = value; } }
		public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { m_materials = new[] { value }; } }
	}
	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, value); } }
		[Obsolete] public void SetVertexCount(int count) { positionCount = count; }
		public void SetPositions(Vector3[] positions) { m_positions = (Vector3[])positions.Clone(); }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0, 0, 1, 1);
		/// <summary>
		/// Setting aspect does nothing in this stub, so the ratio always follows pixelWidth and
		/// pixelHeight; in Unity a set aspect overrides that until ResetAspect is called.
		/// </summary>
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } set { } }
		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } set { } }

		public static Camera main { get { return allCameras.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")); } }
		/// <summary>
		/// Always the main camera in this stub; in Unity this is the camera now rendering, and null
		/// outside rendering.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }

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
	}
}
