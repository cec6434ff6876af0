// Stand-in for the Unity engine: Texture, Texture2D, TextureFormat, RenderTexture and Sprite. No
// pixels are kept: a texture has a size; LoadImage reads a PNG's size from its header, and
// EncodeToPNG/EncodeToJPG write valid images of that size (transparent PNG, grey JPEG).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		// Takes the size from a PNG's IHDR header; anything else is refused, as Unity refuses what
		// it cannot read.
		public bool LoadImage(byte[] data)
		{
			byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < 8; i++)
				if (data[i] != signature[i]) return false;
			if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
			width = BigEndian(data, 16);
			height = BigEndian(data, 20);
			return true;
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		// A valid PNG of the texture's size: 8-bit RGBA, every pixel transparent black.
		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, width), h = Math.Max(1, height);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

			byte[] header = new byte[13];
			PutBigEndian(header, 0, w);
			PutBigEndian(header, 4, h);
			header[8] = 8;   // bit depth
			header[9] = 6;   // colour type RGBA
			Chunk(png, "IHDR", header);

			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + w * 4];   // filter byte 0, then the pixels
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// A valid baseline JPEG of the texture's size: one grey channel, every 8x8 block a flat
		// mid grey, so that each block codes as "DC difference 0, end of block".
		public byte[] EncodeToJPG()
		{
			int w = Math.Max(1, width), h = Math.Max(1, height);
			MemoryStream jpg = new MemoryStream();
			jpg.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
			// JFIF header
			Segment(jpg, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
			// one quantisation table of ones
			byte[] quant = new byte[65];
			for (int i = 1; i < 65; i++) quant[i] = 1;
			Segment(jpg, 0xDB, quant);
			// frame: 8-bit, h x w, one component (id 1, 1x1 sampling, table 0)
			Segment(jpg, 0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 1, 1, 0x11, 0 });
			// Huffman tables 0 (DC) and 0 (AC), each one code of length 1 for symbol 0
			byte[] huff = new byte[36];
			huff[0] = 0x00; huff[1] = 1;
			huff[18] = 0x10; huff[19] = 1;
			Segment(jpg, 0xC4, huff);
			// scan of the one component
			Segment(jpg, 0xDA, new byte[] { 1, 1, 0x00, 0, 63, 0 });
			// two zero bits per block, padded with ones
			int blocks = ((w + 7) / 8) * ((h + 7) / 8);
			int bits = blocks * 2;
			byte[] data = new byte[(bits + 7) / 8];
			if (bits % 8 != 0) data[data.Length - 1] = (byte)((1 << (8 - bits % 8)) - 1);
			jpg.Write(data, 0, data.Length);
			jpg.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
			return jpg.ToArray();
		}

		static int BigEndian(byte[] b, int at)
		{
			return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
		}

		static void PutBigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			byte[] word = new byte[4];
			PutBigEndian(word, 0, data.Length);
			s.Write(word, 0, 4);
			s.Write(body, 0, body.Length);
			PutBigEndian(word, 0, (int)Crc32(body));
			s.Write(word, 0, 4);
		}

		static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return ~crc;
		}

		static void Segment(Stream s, int marker, byte[] data)
		{
			int length = data.Length + 2;
			s.Write(new byte[] { 0xFF, (byte)marker, (byte)(length >> 8), (byte)length }, 0, 4);
			s.Write(data, 0, data.Length);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture };
		}
	}
}
