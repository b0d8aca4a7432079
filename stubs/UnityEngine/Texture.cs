// Stand-in for Unity's textures: Texture2D with a real pixel buffer and PNG I/O (BigGustave), and a camera device fed from a PNG.
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        internal int w, h;
        internal Texture() { }
        public int width => w;
        public int height => h;
    }

    public class Texture2D : Texture
    {
        // Rows bottom-up as in Unity: pixel (x, y) is at index x + y * width, y = 0 the bottom row.
        internal Color32[] pixels;
        internal TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            w = Math.Max(width, 0);
            h = Math.Max(height, 0);
            this.format = format;
            pixels = new Color32[w * h];
        }

        bool HasAlpha => format != TextureFormat.RGB24;

        static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        public Color[] GetPixels()
        {
            var result = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color32 p = pixels[i];
                result[i] = new Color(p.r / 255f, p.g / 255f, p.b / 255f, p.a / 255f);
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            Check(colors.Length);
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = colors[i];
                pixels[i] = new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), HasAlpha ? ToByte(c.a) : (byte)255);
            }
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            Check(colors.Length);
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = colors[i];
                if (!HasAlpha) pixels[i].a = 255;
            }
        }

        void Check(int length)
        {
            if (length != pixels.Length)
                throw new ArgumentException($"Array size must be at least width*height ({pixels.Length}), got {length}");
        }

        // Uploads the pixels to graphics memory, which does not exist here: nothing to do.
        public void Apply(bool updateMipmaps = true) { }

        public byte[] EncodeToPNG()
        {
            if (w == 0 || h == 0) return null;
            var builder = PngBuilder.Create(w, h, HasAlpha);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 p = pixels[x + (h - 1 - y) * w];
                    builder.SetPixel(new Pixel(p.r, p.g, p.b, p.a, false), x, y);
                }
            using var stream = new MemoryStream();
            builder.Save(stream);
            return stream.ToArray();
        }

        // Reads a PNG and takes its size; returns false (texture unchanged) for data that is not a PNG.
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also decodes JPG data. Here only PNG is accepted, so JPG bytes
            // return false and leave the texture as it was.
            Png png;
            try { png = Png.Open(data); }
            catch (Exception) { return false; }
            w = png.Width;
            h = png.Height;
            format = png.HasAlphaChannel ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Pixel p = png.GetPixel(x, y);
                    pixels[x + (h - 1 - y) * w] = new Color32(p.R, p.G, p.B, png.HasAlphaChannel ? p.A : (byte)255);
                }
            return true;
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    // The front camera exists only when RUNNER_CAMERA_PNG names a PNG file; its frames are that picture.
    public class WebCamTexture : Texture
    {
        const string FrontName = "Front Camera";
        readonly string deviceName;
        Color32[] frame;

        static string Source
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("RUNNER_CAMERA_PNG");
                return !string.IsNullOrEmpty(path) && File.Exists(path) ? path : null;
            }
        }

        public static WebCamDevice[] devices => Source == null
            ? new WebCamDevice[0]
            : new[] { new WebCamDevice { name = FrontName, isFrontFacing = true } };

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            // Unity reports a width and height of 16 until the camera delivers its first frame.
            // Here the requested size stands until Play reads the picture, and a Play that finds
            // no picture leaves it in place.
            w = requestedWidth;
            h = requestedHeight;
        }

        public void Play()
        {
            string path = Source;
            if (path == null || (!string.IsNullOrEmpty(deviceName) && deviceName != FrontName)) return;
            var tex = new Texture2D(1, 1);
            if (!tex.LoadImage(File.ReadAllBytes(path))) return;
            frame = tex.pixels;
            w = tex.width;
            h = tex.height;
        }

        // The last frame stays readable, as on a device.
        public void Stop() { }

        public Color32[] GetPixels32() => frame != null ? (Color32[])frame.Clone() : new Color32[w * h];
    }
}
