// Stand-in for UnityEngine's rendering holders (Renderer and kin, Material, Shader, Texture, Texture2D, Sprite, Font, Light): they keep what is set; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;
using System.Text;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material m_Material;
        private Material[] m_Materials;
        private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        private bool m_ReceiveShadows = true;
        private bool m_UseLightProbes = true;
        private int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // This renderer's own material, created on first read and kept.
        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(Shader.Find("Standard"));
                    // Unity names an instanced material after the material it copies; here it is
                    // named after this component and starts as a fresh Standard material (white,
                    // no textures), not a copy.
                    m_Material.name = name + " (Instance)";
                }
                return m_Material;
            }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials == null)
                {
                    // Unity returns a fresh copy of the array on each read; here the one cached
                    // array, holding only the single material, comes back every time, so writes
                    // into it stick.
                    m_Materials = new Material[] { material };
                }
                return m_Materials;
            }
        }

        public ShadowCastingMode shadowCastingMode
        {
            get { return m_ShadowCastingMode; }
            set { m_ShadowCastingMode = value; }
        }

        public bool receiveShadows
        {
            get { return m_ReceiveShadows; }
            set { m_ReceiveShadows = value; }
        }

        public bool useLightProbes
        {
            get { return m_UseLightProbes; }
            set { m_UseLightProbes = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();

        // Keeps the point; the line grows to hold the index.
        public void SetPosition(int index, Vector3 position)
        {
            // Unity refuses any index at or above positionCount; this stub refuses only negative
            // ones.
            if (index < 0)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index);
                return;
            }
            while (m_Positions.Count <= index)
            {
                m_Positions.Add(Vector3.zero);
            }
            m_Positions[index] = position;
        }
    }

    public class Material : Object
    {
        private Shader m_Shader;
        private Color m_Color = Color.white;
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        internal Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "Material";
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Texture mainTexture
        {
            get
            {
                Texture texture;
                return m_Textures.TryGetValue("_MainTex", out texture) ? texture : null;
            }
            set { m_Textures["_MainTex"] = value; }
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            m_Textures[propertyName] = texture;
        }
    }

    public sealed class Shader : Object
    {
        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Unity returns null for a shader it cannot find; here every name gives a new Shader, so
        /// two calls never return the same object.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader(name);
        }
    }

    public class Texture : Object
    {
        public Texture()
        {
        }
    }

    public sealed class Texture2D : Texture
    {
        private readonly int m_Width;
        private readonly int m_Height;
        private readonly TextureFormat m_Format;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipChain argument is ignored and no mip levels are made; every format other than
        /// RGB24 is treated as four bytes a pixel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Format = textureFormat;
        }

        // Nothing is drawn, so the screen read is blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        // A real PNG of the texture's size with blank (all-zero) pixels.
        public byte[] EncodeToPNG()
        {
            bool rgb = m_Format == TextureFormat.RGB24;
            int bytesPerPixel = rgb ? 3 : 4;
            byte[] raw = new byte[(long)m_Height * (1 + (long)m_Width * bytesPerPixel)];
            byte[] idat;
            using (MemoryStream compressed = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                {
                    z.Write(raw, 0, raw.Length);
                }
                idat = compressed.ToArray();
            }
            byte[] header = new byte[13];
            WriteInt(header, 0, m_Width);
            WriteInt(header, 4, m_Height);
            header[8] = 8;
            header[9] = (byte)(rgb ? 2 : 6);
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", idat);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteInt(length, 0, data.Length);
            stream.Write(length, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            Crc32 crc = new Crc32();
            crc.Append(typeBytes);
            crc.Append(data);
            byte[] crcBytes = new byte[4];
            WriteInt(crcBytes, 0, (int)crc.GetCurrentHashAsUInt32());
            stream.Write(crcBytes, 0, 4);
        }
    }

    public sealed class Sprite : Object
    {
        public Sprite()
        {
        }

        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public sealed class Font : Object
    {
    }

    public sealed class Light : Behaviour
    {
        private LightShadows m_Shadows = LightShadows.None;

        public LightShadows shadows
        {
            get { return m_Shadows; }
            set { m_Shadows = value; }
        }
    }
}
