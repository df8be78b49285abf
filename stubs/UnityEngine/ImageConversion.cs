// Stand-in for UnityEngine.ImageConversion (the Unity engine is not available here): PNG files in and out of a
// Texture2D's pixels; 8-bit RGB and RGBA images without interlacing are decoded, other data is refused.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ImageConversion
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] _crcTable;

        /// <summary>
        /// markNonReadable is ignored here and the texture stays readable, whereas in Unity true
        /// drops the CPU-side copy after upload, so the pixels can no longer be read back.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            // On each refusal the texture keeps its old size and pixels, whereas Unity replaces it
            // with its small 8x8 error image before returning false.
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature))
            {
                return false;
            }
            int width = 0, height = 0, colorType = 0, bitDepth = 0, interlace = 0;
            var idat = new MemoryStream();
            for (var pos = 8; pos + 8 <= data.Length;)
            {
                var length = ReadInt(data, pos);
                var type = Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IHDR")
                {
                    width = ReadInt(data, pos + 8);
                    height = ReadInt(data, pos + 12);
                    bitDepth = data[pos + 16];
                    colorType = data[pos + 17];
                    interlace = data[pos + 20];
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, pos + 8, length);
                }
                pos += 12 + length;
            }
            var channels = colorType == 6 ? 4 : colorType == 2 ? 3 : 0;
            if (width <= 0 || height <= 0 || bitDepth != 8 || channels == 0 || interlace != 0)
            {
                return false;
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var zlib = new ZLibStream(idat, CompressionMode.Decompress))
            {
                zlib.CopyTo(raw);
            }
            var bytes = raw.ToArray();
            var stride = width * channels;
            var previous = new byte[stride];
            var pixels = new Color[width * height];
            for (var y = 0; y < height; y++)
            {
                var filter = bytes[y * (stride + 1)];
                var row = new byte[stride];
                Array.Copy(bytes, y * (stride + 1) + 1, row, 0, stride);
                for (var i = 0; i < stride; i++)
                {
                    int a = i >= channels ? row[i - channels] : 0, b = previous[i], c = i >= channels ? previous[i - channels] : 0;
                    row[i] = (byte)(row[i] + (filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0));
                }
                for (var x = 0; x < width; x++)
                {
                    var o = x * channels;
                    pixels[(height - 1 - y) * width + x] = new Color32(row[o], row[o + 1], row[o + 2], channels == 4 ? row[o + 3] : (byte)255);
                }
                previous = row;
            }
            tex.Resize(width, height);
            tex.SetPixels(pixels);
            return true;
        }

        /// <summary>
        /// The result is always 8-bit RGBA, whatever the texture's format, whereas Unity leaves out
        /// the alpha channel for an RGB24 texture.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var raw = new MemoryStream();
            var pixels = tex.GetPixels();
            for (var y = tex.height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (var x = 0; x < tex.width; x++)
                {
                    Color32 c = pixels[y * tex.width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }
            var header = new byte[13];
            WriteInt(header, 0, tex.width);
            WriteInt(header, 4, tex.height);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }

        private static void WriteInt(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] body)
        {
            var chunk = new byte[body.Length + 12];
            WriteInt(chunk, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            body.CopyTo(chunk, 8);
            WriteInt(chunk, body.Length + 8, (int)Crc(chunk, 4, body.Length + 4));
            stream.Write(chunk, 0, chunk.Length);
        }

        private static uint Crc(byte[] data, int offset, int count)
        {
            if (_crcTable == null)
            {
                _crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    var c = n;
                    for (var k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    }
                    _crcTable[n] = c;
                }
            }
            var crc = 0xFFFFFFFF;
            for (var i = offset; i < offset + count; i++)
            {
                crc = _crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
