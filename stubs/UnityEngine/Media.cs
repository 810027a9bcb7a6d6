// Stand-in for the Unity engine's audio, particles, renderers, materials, textures, sprites, Animator,
// Light and RenderSettings. Nothing is drawn or heard: each keeps its state (playing, enabled, parameters).
// Textures hold real pixels (blank, or black when read from the screen); EncodeToPNG, EncodeToJPG
// and LoadImage handle real bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A placeholder clip: one second of silence.
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        double mStartTime;
        bool mPlaying;
        bool mPaused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool ignoreListenerVolume { get; set; }

        // Playing until the clip's length has passed (scaled by pitch), or forever when looping.
        public bool isPlaying
        {
            get
            {
                if (!mPlaying || mPaused || clip == null)
                    return false;
                return loop || Time.sTime - mStartTime < clip.length / Math.Max(0.01f, Math.Abs(pitch));
            }
        }
        public float time
        {
            get { return isPlaying ? (float)((Time.sTime - mStartTime) * Math.Abs(pitch)) % clip.length : 0f; }
            set { mStartTime = Time.sTime - value; }
        }

        public void Play()
        {
            mPlaying = true;
            mPaused = false;
            mStartTime = Time.sTime;
        }
        /// <summary>
        /// PlayOneShot does nothing in this stub: no sound starts, and isPlaying, time and clip
        /// keep their values. Unity plays the given clip once on top of the source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop()
        {
            mPlaying = false;
            mPaused = false;
        }
        public void Pause() { mPaused = true; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class ParticleSystem : Component
    {
        bool mPlaying = true;
        internal float mStartSize = 1f;
        internal Color mStartColor = Color.white;
        internal bool mEmissionEnabled = true;
        internal MinMaxCurve mRate = new MinMaxCurve(10f);

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { constant = max; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // Modules are views on the system, as in the engine: setting a property changes the system.
        public struct EmissionModule
        {
            internal ParticleSystem mSystem;
            public bool enabled
            {
                get { return mSystem != null && mSystem.mEmissionEnabled; }
                set { if (mSystem != null) mSystem.mEmissionEnabled = value; }
            }
            public MinMaxCurve rateOverTime
            {
                get { return mSystem != null ? mSystem.mRate : new MinMaxCurve(0); }
                set { if (mSystem != null) mSystem.mRate = value; }
            }
            public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } }
        }

        public EmissionModule emission { get { EmissionModule m = new EmissionModule(); m.mSystem = this; return m; } }
        public float startSize { get { return mStartSize; } set { mStartSize = value; } }
        public Color startColor { get { return mStartColor; } set { mStartColor = value; } }
        public bool isPlaying { get { return mPlaying && gameObject.activeInHierarchy; } }
        public bool isEmitting { get { return isPlaying && mEmissionEnabled; } }

        public void Play() { mPlaying = true; }
        public void Stop() { mPlaying = false; }
        /// <summary>
        /// Pause here is the same as Stop. Unity keeps paused particles where they are and reports
        /// them through isPaused, which this stub lacks.
        /// </summary>
        public void Pause() { mPlaying = false; }
        public void Clear() { }
        /// <summary>
        /// Emit and Clear have empty bodies because this stub holds no particles. In Unity, Emit
        /// spawns the given count at once and Clear removes the live particles.
        /// </summary>
        public void Emit(int count) { }
    }

    public class Renderer : Component
    {
        bool mEnabled = true;

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }

    public class Shader : Object
    {
        static Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

        /// <summary>
        /// For a name with no shader, Unity's Shader.Find gives null. This stub instead makes a new
        /// Shader for any unknown non-null name and caches it, so each later lookup of that name
        /// returns the same object.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!sShaders.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                sShaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        internal int mWidth;
        internal int mHeight;

        public virtual int width { get { return mWidth; } set { mWidth = value; } }
        public virtual int height { get { return mHeight; } set { mHeight = value; } }
    }

    public class Texture2D : Texture
    {
        Color32[] mPixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            mWidth = width;
            mHeight = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        Color32[] Pixels
        {
            get
            {
                if (mPixels == null || mPixels.Length != mWidth * mHeight)
                    mPixels = new Color32[mWidth * mHeight];
                return mPixels;
            }
        }

        /// <summary>
        /// Apply has an empty body. In Unity it uploads the pixel changes to the GPU. Here
        /// EncodeToPNG and EncodeToJPG read the kept pixels directly, whether or not Apply was
        /// called.
        /// </summary>
        public void Apply() { }

        // Nothing is rendered here: the screen reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color32[] p = Pixels;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < mWidth && destY + y < mHeight)
                        p[(destY + y) * mWidth + destX + x] = new Color32(0, 0, 0, 255);
        }

        public byte[] EncodeToPNG() { return ImageCodec.EncodePng(mWidth, mHeight, Pixels); }
        public byte[] EncodeToJPG() { return ImageCodec.EncodeJpeg(mWidth, mHeight, Pixels); }

        // Takes the PNG or JPEG image's size; its pixels are left blank (nothing here draws them).
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data == null || !ReadSize(data, ref w, ref h))
                return false;
            mWidth = w;
            mHeight = h;
            mPixels = null;
            return true;
        }

        internal static bool ReadSize(byte[] d, ref int w, ref int h)
        {
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = ImageCodec.BigEndian(d, 16);
                h = ImageCodec.BigEndian(d, 20);
                return true;
            }
            if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    int marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC2)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    internal static class ImageCodec
    {
        static uint[] sCrcTable;

        internal static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

        internal static uint Crc32(byte[] data, int offset, int count, uint crc = 0xFFFFFFFF)
        {
            if (sCrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                sCrcTable = table;
            }
            for (int i = offset; i < offset + count; i++)
                crc = sCrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        // Rows are stored top first in the file and bottom first in the texture, as in the engine.
        internal static byte[] EncodePng(int w, int h, Color32[] px)
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + w * 4];
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = px[y * w + x];
                        row[1 + x * 4] = c.r;
                        row[2 + x * 4] = c.g;
                        row[3 + x * 4] = c.b;
                        row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            PutBigEndian(ihdr, 0, w);
            PutBigEndian(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutBigEndian(byte[] d, int i, int v)
        {
            d[i] = (byte)(v >> 24);
            d[i + 1] = (byte)(v >> 16);
            d[i + 2] = (byte)(v >> 8);
            d[i + 3] = (byte)v;
        }

        static void Chunk(MemoryStream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutBigEndian(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            byte[] body = new byte[4 + data.Length];
            Array.Copy(head, 4, body, 0, 4);
            Array.Copy(data, 0, body, 4, data.Length);
            byte[] crc = new byte[4];
            PutBigEndian(crc, 0, (int)(Crc32(body, 0, body.Length) ^ 0xFFFFFFFF));
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            s.Write(crc, 0, 4);
        }

        // A baseline JPEG that keeps each 8x8 block's average colour (exact for the flat images made
        // here): every block is coded as its DC term alone, with minimal Huffman tables.
        internal static byte[] EncodeJpeg(int w, int h, Color32[] px)
        {
            MemoryStream s = new MemoryStream();
            s.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
            byte[] dqt = new byte[65];
            for (int i = 1; i < 65; i++)
                dqt[i] = 1;
            Segment(s, 0xDB, dqt);
            Segment(s, 0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 });
            // DC table 0: categories 0..11, codes 4 bits long; AC table 0: only end-of-block.
            byte[] dht = new byte[1 + 16 + 12 + 1 + 16 + 1];
            dht[0] = 0x00;
            dht[4] = 12;
            for (int i = 0; i < 12; i++)
                dht[17 + i] = (byte)i;
            dht[29] = 0x10;
            dht[30] = 1;
            dht[46] = 0;
            Segment(s, 0xC4, dht);
            Segment(s, 0xDA, new byte[] { 3, 1, 0, 2, 0, 3, 0, 0, 63, 0 });
            BitWriter bits = new BitWriter(s);
            int bw = (w + 7) / 8, bh = (h + 7) / 8;
            int[] pred = new int[3];
            for (int by = 0; by < bh; by++)
            {
                for (int bx = 0; bx < bw; bx++)
                {
                    double[] sum = new double[3];
                    for (int y = 0; y < 8; y++)
                    {
                        for (int x = 0; x < 8; x++)
                        {
                            int ix = Math.Min(bx * 8 + x, w - 1), iy = Math.Min(by * 8 + y, h - 1);
                            Color32 c = px[(h - 1 - iy) * w + ix];
                            sum[0] += 0.299 * c.r + 0.587 * c.g + 0.114 * c.b;
                            sum[1] += -0.168736 * c.r - 0.331264 * c.g + 0.5 * c.b + 128;
                            sum[2] += 0.5 * c.r - 0.418688 * c.g - 0.081312 * c.b + 128;
                        }
                    }
                    for (int k = 0; k < 3; k++)
                    {
                        // DC of a flat block is 8 x (mean - 128).
                        int dc = (int)Math.Round((sum[k] / 64 - 128) * 8);
                        int diff = dc - pred[k];
                        pred[k] = dc;
                        int size = 0;
                        for (int a = Math.Abs(diff); a > 0; a >>= 1)
                            size++;
                        bits.Write(size, 4);
                        if (size > 0)
                            bits.Write(diff > 0 ? diff : diff + (1 << size) - 1, size);
                        bits.Write(0, 1);
                    }
                }
            }
            bits.Flush();
            s.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
            return s.ToArray();
        }

        static void Segment(MemoryStream s, int marker, byte[] data)
        {
            s.WriteByte(0xFF);
            s.WriteByte((byte)marker);
            s.WriteByte((byte)((data.Length + 2) >> 8));
            s.WriteByte((byte)(data.Length + 2));
            s.Write(data, 0, data.Length);
        }

        class BitWriter
        {
            Stream mOut;
            int mAcc;
            int mCount;

            public BitWriter(Stream s) { mOut = s; }

            public void Write(int value, int count)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    mAcc = (mAcc << 1) | ((value >> i) & 1);
                    if (++mCount == 8)
                        Emit();
                }
            }

            void Emit()
            {
                mOut.WriteByte((byte)mAcc);
                if (mAcc == 0xFF)
                    mOut.WriteByte(0);
                mAcc = 0;
                mCount = 0;
            }

            public void Flush()
            {
                while (mCount != 0)
                    Write(1, 1);
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit;
            return s;
        }
    }

    public struct AnimatorStateInfo
    {
        internal int mFullPathHash;

        public int nameHash { get { return mFullPathHash; } }
    }

    // No clips run here: the parameters and the current state (set with Play) are kept as they are set.
    public class Animator : Behaviour
    {
        Dictionary<int, int> mParams = new Dictionary<int, int>();
        string mState = "";

        public float speed { get; set; } = 1f;

        // The engine's hash of a name: its CRC-32.
        public static int StringToHash(string name)
        {
            byte[] b = Encoding.UTF8.GetBytes(name ?? "");
            return (int)(ImageCodec.Crc32(b, 0, b.Length) ^ 0xFFFFFFFF);
        }

        /// <summary>
        /// A parameter that was never set reads as 0 here, for any id. Unity logs a warning when
        /// the controller has no such parameter.
        /// </summary>
        public void SetInteger(int id, int value) { mParams[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return mParams.TryGetValue(id, out v) ? v : 0; }

        // "state" or "Layer.state"; a bare name is on the Base Layer.
        public void Play(string stateName) { mState = stateName.Contains(".") ? stateName : "Base Layer." + stateName; }

        /// <summary>
        /// layerIndex is ignored, so every layer reports the state last passed to Play. Before any
        /// Play, the hash is that of an empty name. Unity reports each layer's own current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.mFullPathHash = StringToHash(mState);
            return info;
        }
    }

    public enum LightType { Spot, Directional, Point, Area }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public LightType type { get; set; } = LightType.Point;
        public float range { get; set; } = 10f;
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);

        internal static void Reset()
        {
            skybox = null;
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
            fogMode = FogMode.ExponentialSquared;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        }
    }
}
