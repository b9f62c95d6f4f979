// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, textures and meshes.
// They keep what is set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Renderers, materials, shaders, textures and meshes here only hold what is set on them and
	/// are never drawn.
	/// </summary>
	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];

		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set
			{
				if (m_materials.Length == 0) m_materials = new Material[1];
				m_materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// This renderer's own copy of its first material (made on first ask, as in Unity).
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if ((object)m == null || m.m_owner == this) return m;
				// The copy keeps the source's name here, unlike Unity, which appends " (Instance)"
				// to it.
				m = new Material(m) { m_owner = this };
				sharedMaterial = m;
				return m;
			}
			set { sharedMaterial = value; }
		}

		internal override void FillPlaceholder()
		{
			if (m_materials.Length == 0) sharedMaterial = new Material((Shader)null) { name = name };
		}

		internal override void CopyFrom(Component src, Clone map)
		{
			Renderer r = (Renderer)src;
			m_materials = (Material[])r.m_materials.Clone();
			enabled = r.enabled;
			castShadows = r.castShadows;
			receiveShadows = r.receiveShadows;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		/// A shader object by name (any name is found: shaders are not drawn here).
		public static Shader Find(string name)
		{
			// Every name gives a shader cached under that name, unlike Unity, which returns null
			// for a shader it cannot find.
			Shader s;
			if (!s_shaders.TryGetValue(name ?? "", out s)) s_shaders[name ?? ""] = s = new Shader { name = name };
			return s;
		}

		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
	}

	public class Material : Object
	{
		internal Renderer m_owner;
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			color = source.color;
			renderQueue = source.renderQueue;
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
		}

		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }

		internal override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }
	}

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		/// Pixels are kept only once one is set.
		public void SetPixel(int x, int y, Color color)
		{
			// A point outside the texture is ignored here, unlike Unity, which wraps or clamps it
			// by the texture's wrap mode.
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			if (m_pixels == null) m_pixels = new Color[m_width * m_height];
			m_pixels[y * m_width + x] = color;
		}

		public void Apply() { }

		/// Packs the textures side by side in one row (an atlas of their sizes, nothing drawn);
		/// returns each one's rectangle in 0..1 atlas coordinates.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int w = 0, h = 1;
			foreach (Texture2D t in textures)
			{
				w += t.width + padding;
				if (t.height > h) h = t.height;
			}
			w = System.Math.Max(1, System.Math.Min(w, maximumAtlasSize));
			h = System.Math.Min(h, maximumAtlasSize);
			Rect[] rects = new Rect[textures.Length];
			int x = 0;
			for (int i = 0; i < textures.Length; i++)
			{
				rects[i] = new Rect((float)x / w, 0f, (float)textures[i].width / w, (float)textures[i].height / h);
				x += textures[i].width + padding;
			}
			// The atlas's pixels are dropped, not filled from the packed textures as Unity fills
			// them.
			m_width = w;
			m_height = h;
			m_pixels = null;
			return rects;
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void RecalculateBounds() { }

		/// A blank placeholder's mesh: a unit quad in the xy plane, white, corners from the lower left clockwise.
		internal static Mesh Quad(string name)
		{
			return new Mesh
			{
				name = name,
				vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(0.5f, -0.5f, 0f) },
				uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) },
				colors = new[] { Color.white, Color.white, Color.white, Color.white },
				triangles = new[] { 0, 1, 2, 0, 2, 3 }
			};
		}

		public void Optimize() { }

		internal override Object CloneAsset()
		{
			Mesh m = new Mesh { name = name + "(Clone)" };
			m.vertices = (Vector3[])vertices.Clone();
			m.uv = (Vector2[])uv.Clone();
			m.colors = (Color[])colors.Clone();
			m.triangles = (int[])triangles.Clone();
			return m;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;
		bool m_own;

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set { m_mesh = value; m_own = false; }
		}

		/// This filter's own copy of its mesh (a new one when it has none), as in Unity.
		public Mesh mesh
		{
			get
			{
				if (Object.IsNull(m_mesh)) { m_mesh = new Mesh(); m_own = true; }
				else if (!m_own) { m_mesh = (Mesh)m_mesh.CloneAsset(); m_own = true; }
				return m_mesh;
			}
			set { m_mesh = value; m_own = true; }
		}

		internal override void FillPlaceholder()
		{
			if (Object.IsNull(m_mesh)) m_mesh = Mesh.Quad(name);
		}

		internal override void CopyFrom(Component src, Clone map)
		{
			m_mesh = ((MeshFilter)src).m_mesh;
			m_own = false;
		}
	}
}
