// Stand-in for the engine (UnityEngine): renderers, meshes, materials, shaders, textures and
// render textures as plain holders of the values set on them; Graphics and Gizmos draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
	public enum TextureFormat {
		ARGB32 = 5
	}

	public enum RenderTextureFormat {
		ARGB32 = 0, Default = 7
	}

	public enum FilterMode {
		Point = 0, Bilinear = 1, Trilinear = 2
	}

	public class Shader : Object {
		public static Shader Find(string name) {
			// The engine gives null for a name it cannot find. Here any name gives a shader, and
			// each call makes a new one, so two finds of the same name are not equal.
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object {
		Dictionary<string, object> properties = new Dictionary<string, object>();

		public Shader shader { get; set; }

		public Material(Shader shader) {
			this.shader = shader;
			name = shader == null ? "" : shader.name;
		}

		internal override void ResetClone() {
			base.ResetClone();
			properties = new Dictionary<string, object>(properties);
		}

		public Material(Material source) {
			shader = source.shader;
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Texture mainTexture {
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }

		Texture GetTexture(string propertyName) {
			object v;
			return properties.TryGetValue(propertyName, out v) ? v as Texture : null;
		}
	}

	public class Renderer : Component {
		Material _material;
		Material[] _sharedMaterials = new Material[0];

		public bool enabled { get; set; } = true;

		// A clone shares the materials; its own copy is made when it asks for .material.
		internal override void ResetClone() {
			base.ResetClone();
			_material = null;
			_sharedMaterials = (Material[])_sharedMaterials.Clone();
		}

		public Material sharedMaterial {
			get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
			set {
				_sharedMaterials = new Material[] { value };
				_material = null;
			}
		}

		// The renderer's own copy of its material, as in the engine.
		public Material material {
			get {
				if (_material == null) {
					Material shared = sharedMaterial;
					_material = shared != null ? new Material(shared) : new Material(Shader.Find("Diffuse"));
					if (shared != null) {
						_material.name = shared.name + " (Instance)";
					}
					if (_sharedMaterials.Length == 0) {
						_sharedMaterials = new Material[1];
					}
					_sharedMaterials[0] = _material;
				}
				return _material;
			}
			set { sharedMaterial = value; _material = value; }
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class MeshFilter : Component {
		Mesh _mesh;

		public Mesh mesh {
			// The engine copies an assigned mesh on the first read of this property, so edits
			// touch only this filter. Here the assigned mesh itself is returned and shared.
			get {
				if (_mesh == null) {
					_mesh = new Mesh();
				}
				return _mesh;
			}
			set { _mesh = value; }
		}
	}

	public class Mesh : Object {
		Vector3[] _vertices = new Vector3[0];

		public Vector3[] vertices {
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		/// <summary>
		/// The engine hands out copies of these arrays and checks them against the vertices when
		/// they are set. Here the arrays themselves are kept, unchecked.
		/// </summary>
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];

		// Nothing is lit here, so there are no normals to work out.
		public void RecalculateNormals() {
		}
	}

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture {
		Color[] pixels;

		/// <summary>
		/// The format and mipmap arguments are ignored: pixels stay float colours rather than 8-bit
		/// channels.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		Color GetPixel(int x, int y) {
			if (x < 0 || y < 0 || x >= width || y >= height) {
				return Color.clear;
			}
			return pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < width && y < height) {
				pixels[y * width + x] = color;
			}
		}

		// Bilinear sample at normalised coordinates (clamped at the edges).
		public Color GetPixelBilinear(float u, float v) {
			if (width == 0 || height == 0) {
				return Color.clear;
			}
			float fx = Mathf.Clamp(u * width - 0.5f, 0f, width - 1), fy = Mathf.Clamp(v * height - 0.5f, 0f, height - 1);
			int x0 = (int)fx, y0 = (int)fy;
			int x1 = Math.Min(x0 + 1, width - 1), y1 = Math.Min(y0 + 1, height - 1);
			float tx = fx - x0, ty = fy - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x1, y0), tx);
			Color b = Color.Lerp(GetPixel(x0, y1), GetPixel(x1, y1), tx);
			return Color.Lerp(a, b, ty);
		}

		// Nothing is rendered: the read area comes back as the render texture's blank contents.
		public void ReadPixels(Rect source, int destX, int destY) {
			for (int y = 0; y < (int)source.height; y++) {
				for (int x = 0; x < (int)source.width; x++) {
					SetPixel(destX + x, destY + y, Color.black);
				}
			}
		}

		public void Apply() {
		}

		/// <summary>A real PNG (8-bit RGBA) of the pixels.</summary>
		public byte[] EncodeToPNG() {
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) {
					Color c = pixels[y * width + x];
					raw.WriteByte(ToByte(c.r));
					raw.WriteByte(ToByte(c.g));
					raw.WriteByte(ToByte(c.b));
					raw.WriteByte(ToByte(c.a));
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true)) {
				raw.Position = 0;
				raw.CopyTo(zlib);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteBE(ihdr, 0, width);
			WriteBE(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float f) {
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}

		static void WriteBE(byte[] b, int at, int v) {
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] data) {
			byte[] len = new byte[4];
			WriteBE(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) {
				body[i] = (byte)type[i];
			}
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			byte[] crc = new byte[4];
			WriteBE(crc, 0, (int)Crc32(body));
			s.Write(crc, 0, 4);
		}

		static uint Crc32(byte[] data) {
			uint c = 0xFFFFFFFFu;
			foreach (byte b in data) {
				c ^= b;
				for (int k = 0; k < 8; k++) {
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
			}
			return c ^ 0xFFFFFFFFu;
		}
	}

	public class RenderTexture : Texture {
		static List<RenderTexture> pool = new List<RenderTexture>();

		/// <summary>The render texture drawn into and read from (nothing is drawn).</summary>
		public static RenderTexture active { get; set; }

		// Only the size is kept (nothing reads the depth or format).
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The engine frees temporaries left unused for a few frames. Here released ones stay
		/// pooled for good.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) {
			foreach (RenderTexture rt in pool) {
				if (rt.width == width && rt.height == height) {
					pool.Remove(rt);
					return rt;
				}
			}
			return new RenderTexture(width, height, 0, RenderTextureFormat.Default);
		}

		public static void ReleaseTemporary(RenderTexture temp) {
			if (temp != null && !pool.Contains(temp)) {
				pool.Add(temp);
			}
		}

	}

	/// <summary>Draws nothing.</summary>
	public static class Graphics {
		public static void Blit(Texture source, RenderTexture dest) {
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat) {
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) {
		}
	}

	/// <summary>Draws nothing.</summary>
	public static class Gizmos {
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) {
		}

		public static void DrawSphere(Vector3 center, float radius) {
		}

	}
}
