// A stand-in for Paint.NET's core types (namespace PaintDotNet), not Paint.NET itself: only the
// members that the Highlight plug-in and its host example call, written from those callers.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PaintDotNet
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginSupportInfoAttribute : Attribute
    {
        public PluginSupportInfoAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }

        public string DisplayName { get; set; }
    }

    public interface IPluginSupportInfo
    {
        string Author { get; }
        string Copyright { get; }
        string DisplayName { get; }
        Version Version { get; }
    }

    /// <summary>
    /// A pixel in the byte order of 32-bit ARGB bitmaps, so a Surface's pixels can be aliased.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ColorBgra
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;

        public static readonly ColorBgra Black = FromBgra(0, 0, 0, 255);

        public static ColorBgra FromBgr(byte b, byte g, byte r)
        {
            return FromBgra(b, g, r, 255);
        }

        public static ColorBgra FromBgra(byte b, byte g, byte r, byte a)
        {
            return new ColorBgra { B = b, G = g, R = r, A = a };
        }

        /// <summary>
        /// 0xRRGGBB, alpha left out.
        /// </summary>
        public static int ToOpaqueInt32(ColorBgra color)
        {
            return (color.R << 16) | (color.G << 8) | color.B;
        }

        public static ColorBgra FromOpaqueInt32(int color)
        {
            return FromBgr((byte)color, (byte)(color >> 8), (byte)(color >> 16));
        }

        public static bool operator ==(ColorBgra lhs, ColorBgra rhs)
        {
            return lhs.B == rhs.B && lhs.G == rhs.G && lhs.R == rhs.R && lhs.A == rhs.A;
        }

        public static bool operator !=(ColorBgra lhs, ColorBgra rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return obj is ColorBgra && this == (ColorBgra)obj;
        }

        public override int GetHashCode()
        {
            return ToOpaqueInt32(this) ^ (A << 24);
        }
    }

    /// <summary>
    /// Pixels held row by row, in an array that CreateAliasedBitmap pins for GDI+.
    /// </summary>
    public sealed class Surface
    {
        readonly ColorBgra[] pixels;
        GCHandle pin;

        public Surface(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new ColorBgra[width * height];
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public Rectangle Bounds
        {
            get
            {
                return new Rectangle(0, 0, Width, Height);
            }
        }

        public ColorBgra this[int x, int y]
        {
            get
            {
                return pixels[Index(x, y)];
            }
            set
            {
                pixels[Index(x, y)] = value;
            }
        }

        int Index(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
            {
                throw new ArgumentOutOfRangeException("x, y", x + ", " + y + " is outside " + Bounds);
            }
            return y * Width + x;
        }

        /// <summary>
        /// A Bitmap over this surface's pixels (libgdiplus takes a copy of them).
        /// </summary>
        public Bitmap CreateAliasedBitmap()
        {
            if (!pin.IsAllocated)
            {
                pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            }
            return new Bitmap(Width, Height, Width * 4, PixelFormat.Format32bppArgb, pin.AddrOfPinnedObject());
        }
    }

    public struct Pair<T, U>
    {
        public Pair(T first, U second)
        {
            First = first;
            Second = second;
        }

        public T First { get; private set; }

        public U Second { get; private set; }

        public override string ToString()
        {
            return First + ", " + Second;
        }
    }

    public static class Pair
    {
        public static Pair<T, U> Create<T, U>(T first, U second)
        {
            return new Pair<T, U>(first, second);
        }
    }

    public static class Int32Util
    {
        public static byte ClampToByte(int x)
        {
            return (byte)Math.Max(0, Math.Min(255, x));
        }
    }

    /// <summary>
    /// Here a region is one rectangle, as the host example selects.
    /// </summary>
    public sealed class PdnRegion
    {
        readonly Rectangle bounds;

        public PdnRegion(Rectangle bounds)
        {
            this.bounds = bounds;
        }

        public Rectangle GetBoundsInt()
        {
            return bounds;
        }
    }

    public sealed class RenderArgs
    {
        public RenderArgs(Surface surface)
        {
            Surface = surface;
        }

        public Surface Surface { get; private set; }
    }

    public sealed class ImageResource
    {
        ImageResource(Image image)
        {
            Image = image;
        }

        public Image Image { get; private set; }

        public static ImageResource FromImage(Image image)
        {
            return new ImageResource(image);
        }
    }
}
