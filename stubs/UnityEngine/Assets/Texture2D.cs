// Stand-in for the Unity engine: Texture2D, a picture of a size and its pixels. LoadImage reads the size of PNG and JPEG
// data, EncodeToPNG writes a real PNG and PackTextures lays textures out in rows; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color[] _pixels;
		private byte[] _png;

		private Texture2D() : this(2, 2)
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		private Color[] Pixels => _pixels ?? (_pixels = new Color[width * height]);

		public bool LoadImage(byte[] data)
		{
			if (!ReadSize(data, out int w, out int h))
				return false;
			width = w;
			height = h;
			_pixels = null;
			_png = data[0] == 0x89 ? data : null;
			return true;
		}

		private static bool ReadSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24)
				return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d[0] != 0xFF || d[1] != 0xD8)
				return false;
			for (int i = 2; i + 8 < d.Length && d[i] == 0xFF; i += 2 + ((d[i + 2] << 8) | d[i + 3]))
			{
				int marker = d[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
			}
			return false;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
				Array.Copy(Pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));
			_png = null;
		}

		public void Apply()
		{
		}

		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			var rects = new Rect[textures.Length];
			int x = 0, y = 0, rowHeight = 0, atlasWidth = 1;
			for (int i = 0; i < textures.Length; i++)
			{
				int w = textures[i] != null ? textures[i].width : 0, h = textures[i] != null ? textures[i].height : 0;
				if (x > 0 && x + w > maximumAtlasSize)
				{
					x = 0;
					y += rowHeight + padding;
					rowHeight = 0;
				}
				rects[i] = new Rect(x, y, w, h);
				atlasWidth = Math.Max(atlasWidth, x + w);
				rowHeight = Math.Max(rowHeight, h);
				x += w + padding;
			}
			width = atlasWidth;
			height = Math.Max(1, y + rowHeight);
			_pixels = null;
			_png = null;
			for (int i = 0; i < rects.Length; i++)
				rects[i] = new Rect(rects[i].x / width, rects[i].y / height, rects[i].width / width, rects[i].height / height);
			return rects;
		}

		public byte[] EncodeToPNG()
		{
			if (_png != null)
				return _png;
			var data = new MemoryStream();
			using (var zlib = new ZLibStream(data, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + width * 4];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						Color c = Pixels[y * width + x];
						row[1 + x * 4] = (byte)(Mathf.Clamp01(c.r) * 255f);
						row[2 + x * 4] = (byte)(Mathf.Clamp01(c.g) * 255f);
						row[3 + x * 4] = (byte)(Mathf.Clamp01(c.b) * 255f);
						row[4 + x * 4] = (byte)(Mathf.Clamp01(c.a) * 255f);
					}
					zlib.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			BigEndian((uint)width).CopyTo(header, 0);
			BigEndian((uint)height).CopyTo(header, 4);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
			data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			crc ^= 0xFFFFFFFF;
			png.Write(BigEndian((uint)data.Length), 0, 4);
			png.Write(body, 0, body.Length);
			png.Write(BigEndian(crc), 0, 4);
		}

		private static byte[] BigEndian(uint value)
		{
			return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}
	}
}
