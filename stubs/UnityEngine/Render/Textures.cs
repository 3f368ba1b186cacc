// Part of the stand-in for the Unity engine: textures and sprites. No pixels are kept; a texture
// knows its size, which LoadImage reads from the PNG or JPEG header (data it cannot read gives
// the engine's 8x8 stand-in image and false).
namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		public Texture()
		{
		}

		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
		{
		}

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data != null && (ReadPngSize(data, out w, out h) || ReadJpegSize(data, out w, out h)))
			{
				width = w;
				height = h;
				return true;
			}
			width = 8;
			height = 8;
			return false;
		}

		private static int BigEndian(byte[] d, int at, int count)
		{
			int v = 0;
			for (int i = 0; i < count; i++)
				v = (v << 8) | d[at + i];
			return v;
		}

		private static bool ReadPngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d.Length < 24)
				return false;
			for (int i = 0; i < sig.Length; i++)
				if (d[i] != sig[i])
					return false;
			// The first chunk is IHDR: width and height right after its type.
			w = BigEndian(d, 16, 4);
			h = BigEndian(d, 20, 4);
			return w > 0 && h > 0;
		}

		private static bool ReadJpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			int at = 2;
			while (at + 4 <= d.Length)
			{
				if (d[at] != 0xFF)
					return false;
				int marker = d[at + 1];
				if (marker == 0xFF)
				{
					at++;
					continue;
				}
				if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
				{
					at += 2;
					continue;
				}
				int length = BigEndian(d, at + 2, 2);
				// Start-of-frame markers (C0-CF except C4, C8, CC) hold the size.
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					if (at + 9 > d.Length)
						return false;
					h = BigEndian(d, at + 5, 2);
					w = BigEndian(d, at + 7, 2);
					return w > 0 && h > 0;
				}
				at += 2 + length;
			}
			return false;
		}
	}

	public class Sprite : Object
	{
		public Sprite()
		{
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		// The pivot is given relative to the rect (0 to 1); the sprite keeps it in pixels.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.pixelsPerUnit = pixelsPerUnit;
			s.name = texture != null ? texture.name : "";
			return s;
		}
	}
}
