// Stand-in for the Unity engine: Texture and Texture2D (a size and no pixels), and the PNG writer for screen captures.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Lays the textures out in rows (left to right, a new row when the next one would pass
		/// maximumAtlasSize), resizes this texture to the smallest power-of-two atlas that holds them
		/// and gives each one's rectangle in 0-1 texture space, in the order given. An atlas larger
		/// than the maximum is scaled down to fit. A null texture takes no room.
		/// </summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int count = textures.Length;
			var x = new int[count];
			var y = new int[count];
			var w = new int[count];
			var h = new int[count];
			int cursorX = 0, cursorY = 0, rowHeight = 0, usedWidth = 0;
			for (int i = 0; i < count; i++)
			{
				w[i] = textures[i] != null ? textures[i].width : 0;
				h[i] = textures[i] != null ? textures[i].height : 0;
				if (cursorX > 0 && cursorX + w[i] > maximumAtlasSize)
				{
					cursorX = 0;
					cursorY += rowHeight + padding;
					rowHeight = 0;
				}
				x[i] = cursorX;
				y[i] = cursorY;
				usedWidth = Math.Max(usedWidth, cursorX + w[i]);
				rowHeight = Math.Max(rowHeight, h[i]);
				cursorX += w[i] + padding;
			}
			int usedHeight = cursorY + rowHeight;

			float scale = 1f;
			if (usedWidth > maximumAtlasSize)
			{
				scale = Math.Min(scale, maximumAtlasSize / (float)usedWidth);
			}
			if (usedHeight > maximumAtlasSize)
			{
				scale = Math.Min(scale, maximumAtlasSize / (float)usedHeight);
			}
			width = Math.Min(PowerOfTwo((int)Math.Ceiling(usedWidth * scale)), maximumAtlasSize);
			height = Math.Min(PowerOfTwo((int)Math.Ceiling(usedHeight * scale)), maximumAtlasSize);

			var rects = new Rect[count];
			for (int i = 0; i < count; i++)
			{
				rects[i] = new Rect(x[i] * scale / width, y[i] * scale / height, w[i] * scale / width, h[i] * scale / height);
			}
			return rects;
		}

		static int PowerOfTwo(int size)
		{
			int power = 1;
			while (power < size)
			{
				power *= 2;
			}
			return power;
		}

		/// <summary>Compression only changes how pixels are stored; the stand-in keeps none.</summary>
		public void Compress(bool highQuality)
		{
		}

		/// <summary>Uploads pixel changes to the graphics card; there is none.</summary>
		public void Apply()
		{
		}
	}

	/// <summary>Writes PNG files: an all-black RGB image of a given size.</summary>
	internal static class EnginePng
	{
		static readonly uint[] crcTable = MakeCrcTable();

		internal static byte[] Encode(int width, int height)
		{
			width = Math.Max(width, 1);
			height = Math.Max(height, 1);
			var file = new MemoryStream();
			file.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

			var header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;		// bits per sample
			header[9] = 2;		// RGB
			header[10] = 0;		// deflate
			header[11] = 0;		// adaptive filtering
			header[12] = 0;		// no interlace
			WriteChunk(file, "IHDR", header);

			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				// Each row is a filter byte (0: none) followed by three zero bytes a pixel.
				var row = new byte[1 + width * 3];
				for (int i = 0; i < height; i++)
				{
					zlib.Write(row, 0, row.Length);
				}
			}
			WriteChunk(file, "IDAT", pixels.ToArray());
			WriteChunk(file, "IEND", new byte[0]);
			return file.ToArray();
		}

		static void WriteChunk(Stream file, string type, byte[] data)
		{
			var word = new byte[4];
			WriteBigEndian(word, 0, (uint)data.Length);
			file.Write(word, 0, 4);
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			file.Write(typeBytes, 0, 4);
			file.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = Crc(crc, typeBytes);
			crc = Crc(crc, data);
			WriteBigEndian(word, 0, crc ^ 0xFFFFFFFFu);
			file.Write(word, 0, 4);
		}

		static uint Crc(uint crc, byte[] bytes)
		{
			foreach (byte b in bytes)
			{
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		static uint[] MakeCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			return table;
		}

		static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
	}
}
