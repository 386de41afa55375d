// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat and RenderTexture: blank images that know their size.
// Nothing is drawn, so ReadPixels reads nothing and the encoders write a valid blank PNG or JPEG of the texture's size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 100;
        public virtual int height { get; set; } = 100;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }

        /// <summary>
        /// Unity copies pixels from RenderTexture.active into the texture. This body does nothing,
        /// so the texture stays blank.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // Reads the size from a PNG or JPEG header; other data is refused, as Unity does.
        public bool LoadImage(byte[] data)
        {
            // Unity also decodes the pixels. Here only width and height change, taken from the PNG
            // IHDR or the JPEG start-of-frame segment.
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4); height = BigEndian(data, 20, 4);
                return true;
            }
            for (int i = 2; data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                int marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = BigEndian(data, i + 5, 2); width = BigEndian(data, i + 7, 2);
                    return true;
                }
                i += 2 + BigEndian(data, i + 2, 2);
            }
            return false;
        }

        static int BigEndian(byte[] d, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
            return v;
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int w = Math.Max(width, 1), h = Math.Max(height, 1), row = 1 + w * (alpha ? 4 : 3);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var line = new byte[row];
                for (int y = 0; y < h; y++) z.Write(line, 0, row);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            Put(ihdr, 0, w); Put(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // A baseline greyscale JPEG whose blocks are all flat grey: one-symbol Huffman tables, two zero bits a block.
        public byte[] EncodeToJPG()
        {
            // Unity writes the texture's colour pixels at quality 75. This writes a grey
            // single-component image of the same size.
            int w = Math.Max(width, 1), h = Math.Max(height, 1);
            int blocks = ((w + 7) / 8) * ((h + 7) / 8);
            var jpg = new MemoryStream();
            jpg.Write(new byte[] { 0xFF, 0xD8 });
            var dqt = new byte[65];
            for (int i = 1; i < 65; i++) dqt[i] = 1;
            Segment(jpg, 0xDB, dqt);
            Segment(jpg, 0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 1, 1, 0x11, 0 });
            var dht = new byte[18];
            dht[1] = 1;
            Segment(jpg, 0xC4, dht);
            dht[0] = 0x10;
            Segment(jpg, 0xC4, dht);
            Segment(jpg, 0xDA, new byte[] { 1, 1, 0, 0, 63, 0 });
            int bits = blocks * 2;
            var scan = new byte[(bits + 7) / 8];
            if (bits % 8 != 0) scan[scan.Length - 1] = (byte)(0xFF >> (bits % 8));
            jpg.Write(scan);
            jpg.Write(new byte[] { 0xFF, 0xD9 });
            return jpg.ToArray();
        }

        static void Segment(Stream s, int marker, byte[] body)
        {
            int n = body.Length + 2;
            s.Write(new byte[] { 0xFF, (byte)marker, (byte)(n >> 8), (byte)n });
            s.Write(body);
        }

        static void Put(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head); s.Write(data);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            var tail = new byte[4];
            Put(tail, 0, (int)~crc);
            s.Write(tail);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// Unity reuses textures from a pool. This always makes a new one and ignores the depth
        /// argument, and ReleaseTemporary gives nothing back to any pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture { width = width, height = height };
        }

        public static void ReleaseTemporary(RenderTexture temp) { }
    }
}
