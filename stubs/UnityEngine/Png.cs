// Part of the Unity stand-in: writes RGB pixels as a PNG file's bytes (for screenshots and Texture2D.EncodeToPNG).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	/// <summary>Encodes 8-bit RGB pixels, rows bottom-up as Unity keeps them, as a PNG.</summary>
	internal static class Png
	{
		internal static byte[] Encode(int width, int height, byte[] rgb)
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				raw.Write(rgb, y * width * 3, width * 3);
			}
			byte[] scanlines = raw.ToArray();
			MemoryStream zlib = new MemoryStream();
			zlib.WriteByte(0x78);
			zlib.WriteByte(0x9C);
			using (DeflateStream deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
				deflate.Write(scanlines, 0, scanlines.Length);
			WriteInt(zlib, Adler32(scanlines));

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream header = new MemoryStream();
			WriteInt(header, (uint)width);
			WriteInt(header, (uint)height);
			// Colour type 2 has no alpha channel, so unlike Unity's EncodeToPNG on an RGBA
			// texture, no alpha is written.
			header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			WriteChunk(png, "IHDR", header.ToArray());
			WriteChunk(png, "IDAT", zlib.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			WriteInt(stream, (uint)data.Length);
			stream.Write(typeBytes, 0, 4);
			stream.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			crc = Crc(crc, typeBytes);
			crc = Crc(crc, data);
			WriteInt(stream, crc ^ 0xFFFFFFFF);
		}

		static uint Crc(uint crc, byte[] data)
		{
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}

		static uint Adler32(byte[] data)
		{
			uint a = 1, b = 0;
			foreach (byte d in data)
			{
				a = (a + d) % 65521;
				b = (b + a) % 65521;
			}
			return (b << 16) | a;
		}

		static void WriteInt(Stream stream, uint value)
		{
			stream.WriteByte((byte)(value >> 24));
			stream.WriteByte((byte)(value >> 16));
			stream.WriteByte((byte)(value >> 8));
			stream.WriteByte((byte)value);
		}
	}
}
