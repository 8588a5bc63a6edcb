// A stand-in for Aspose.Imaging: only the members the suite calls. Raster images (bmp, jpeg, png, gif,
// tiff) go through System.Drawing; PSD and CAD files are measured from their own headers (PSD layer
// count and size, DXF layer table) and, as nothing here draws them, become a PDF page naming the file.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.StandIn;

namespace Aspose.Imaging
{
    /// <summary>Licence call of the suite: records nothing and reads no file.</summary>
    public class License
    {
        /// <summary>
        /// No licence file is needed here, unlike Aspose, which throws when it cannot load one.
        /// </summary>
        public void SetLicense(string licenseName) { }
    }

    public enum CacheType { Auto, CacheOnly, CacheInMemoryOnly }
    public enum FontStyle { Regular = 0, Bold = 1, Italic = 2 }

    public static class Cache
    {
        /// <summary>
        /// Stored only; nothing here caches by it, whereas Aspose uses it to choose its cache mode.
        /// </summary>
        public static CacheType CacheType { get; set; }
    }

    public struct Color
    {
        internal System.Drawing.Color c;
        public static Color FromName(string name) { return new Color { c = System.Drawing.Color.FromName(name) }; }
        public static Color Gray { get { return new Color { c = System.Drawing.Color.Gray }; } }
        public static Color White { get { return new Color { c = System.Drawing.Color.White }; } }
    }

    public struct PointF
    {
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class Font
    {
        internal readonly System.Drawing.Font f;
        public Font(string fontFamily, float emSize, FontStyle style) { f = new System.Drawing.Font(fontFamily, emSize, (System.Drawing.FontStyle)style); }
    }

    public abstract class ImageOptionsBase
    {
        internal virtual System.Drawing.Imaging.ImageFormat Format { get { return null; } }
    }

    public class Graphics
    {
        private readonly Image image;
        public Graphics(Image sourceImage) { image = sourceImage; }

        public void DrawString(string s, Font font, Brushes.Brush brush, PointF point)
        {
            image.Draw(g => g.DrawString(s, font.f, brush.Make(), point.X, point.Y));
        }
    }

    /// <summary>An image loaded from a file; which class it is follows the file's own signature.</summary>
    public class Image : IDisposable
    {
        protected string path;
        internal System.Drawing.Image bitmap;
        public virtual int Width { get { return bitmap?.Width ?? 0; } }
        public virtual int Height { get { return bitmap?.Height ?? 0; } }

        public static Image Load(string filePath)
        {
            byte[] b = File.ReadAllBytes(filePath);
            Image im;
            if (b.Length > 4 && Encoding.ASCII.GetString(b, 0, 4) == "8BPS") im = new FileFormats.Psd.PsdImage(b);
            else if (Path.GetExtension(filePath).ToLower() == ".dxf" || Path.GetExtension(filePath).ToLower() == ".dwg") im = new FileFormats.Cad.CadImage(b);
            else if (b.Length > 4 && (b[0] == 'I' && b[1] == 'I' && b[2] == 42 || b[0] == 'M' && b[1] == 'M' && b[3] == 42)) im = new FileFormats.Tiff.TiffImage(new MemoryStream(b));
            else im = new RasterImage(new MemoryStream(b));
            im.path = filePath;
            return im;
        }

        internal void Draw(Action<System.Drawing.Graphics> draw)
        {
            var bmp = new System.Drawing.Bitmap(bitmap);
            using (var g = System.Drawing.Graphics.FromImage(bmp)) draw(g);
            bitmap.Dispose();
            bitmap = bmp;
        }

        /// <summary>PdfOptions give a PDF page of the image's size; other options save in that raster format.</summary>
        public void Save(string filePath, ImageOptionsBase options)
        {
            if (options is ImageOptions.PdfOptions)
            {
                PdfOut.Write(PdfPages((ImageOptions.PdfOptions)options), filePath);
            }
            else if (bitmap != null && options.Format != null)
            {
                bitmap.Save(filePath, options.Format);
            }
            else throw new NotSupportedException("The stand-in cannot write " + Path.GetFileName(path) + " in this format.");
        }

        internal virtual System.Collections.Generic.List<Page> PdfPages(ImageOptions.PdfOptions o)
        {
            if (bitmap == null) return Layout.NamingPage(path);
            var pages = new System.Collections.Generic.List<Page>();
            var dim = new System.Drawing.Imaging.FrameDimension(bitmap.FrameDimensionsList[0]);
            int n = bitmap.GetFrameCount(dim);
            for (int i = 0; i < n; i++)
            {
                bitmap.SelectActiveFrame(dim, i);
                double w = Words.ConvertUtil.PixelToPoint(bitmap.Width, bitmap.HorizontalResolution), h = Words.ConvertUtil.PixelToPoint(bitmap.Height, bitmap.VerticalResolution);
                var page = new Page(w, h);
                using (var frame = new System.Drawing.Bitmap(bitmap))
                using (var ms = new MemoryStream())
                {
                    frame.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    page.Images.Add(new ImageItem { X = 0, Y = 0, Width = w, Height = h, Data = ms.ToArray() });
                }
                pages.Add(page);
            }
            return pages;
        }

        public void Dispose() { bitmap?.Dispose(); }
    }

    public class RasterImage : Image
    {
        internal RasterImage() { }
        internal RasterImage(Stream s) { bitmap = System.Drawing.Image.FromStream(s); }
    }
}

namespace Aspose.Imaging.Brushes
{
    public abstract class Brush
    {
        internal abstract System.Drawing.Brush Make();
    }

    public class SolidBrush : Brush
    {
        private readonly Color colour;
        public SolidBrush(Color color) { colour = color; }
        public float Opacity { get; set; } = 1;
        internal override System.Drawing.Brush Make() { return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb((int)(Opacity * 255), colour.c)); }
    }
}

namespace Aspose.Imaging.ImageOptions
{
    public class PdfOptions : ImageOptionsBase
    {
        public VectorRasterizationOptions VectorRasterizationOptions { get; set; }
    }

    public class VectorRasterizationOptions
    {
        public Color BackgroundColor { get; set; } = Color.White;
        public float PageWidth { get; set; }
        public float PageHeight { get; set; }
    }

    public class CadRasterizationOptions : VectorRasterizationOptions
    {
        public Color DrawColor { get; set; }
    }

    public class JpegOptions : ImageOptionsBase { internal override System.Drawing.Imaging.ImageFormat Format { get { return System.Drawing.Imaging.ImageFormat.Jpeg; } } }
    public class PngOptions : ImageOptionsBase { internal override System.Drawing.Imaging.ImageFormat Format { get { return System.Drawing.Imaging.ImageFormat.Png; } } }
    public class GifOptions : ImageOptionsBase { internal override System.Drawing.Imaging.ImageFormat Format { get { return System.Drawing.Imaging.ImageFormat.Gif; } } }
    public class TiffOptions : ImageOptionsBase { internal override System.Drawing.Imaging.ImageFormat Format { get { return System.Drawing.Imaging.ImageFormat.Tiff; } } }
    public class BmpOptions : ImageOptionsBase { internal override System.Drawing.Imaging.ImageFormat Format { get { return System.Drawing.Imaging.ImageFormat.Bmp; } } }
    /// <summary>
    /// With no format, saving with PsdOptions throws NotSupportedException here, whereas Aspose
    /// writes a PSD file.
    /// </summary>
    public class PsdOptions : ImageOptionsBase { }
}

namespace Aspose.Imaging.FileFormats.Tiff
{
    public class TiffFrame { }

    public class TiffImage : RasterImage
    {
        internal TiffImage(Stream s) : base(s) { }

        public TiffFrame[] Frames
        {
            // The frames are null entries; only the count stands in for Aspose's frame objects.
            get { return new TiffFrame[bitmap.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page)]; }
        }
    }
}

namespace Aspose.Imaging.FileFormats.Psd
{
    public class Layer { }

    /// <summary>A PSD file measured from its header and layer section; its pixels are not drawn.</summary>
    public class PsdImage : RasterImage
    {
        private readonly int width, height, layers;

        internal PsdImage(byte[] b)
        {
            height = be32(b, 14);
            width = be32(b, 18);
            int pos = 26;
            pos += 4 + be32(b, pos);                 // colour mode data
            pos += 4 + be32(b, pos);                 // image resources
            int layerAndMask = be32(b, pos);
            if (layerAndMask > 0 && pos + 10 <= b.Length)
            {
                int layerInfo = be32(b, pos + 4);
                if (layerInfo > 0) layers = Math.Abs((short)((b[pos + 8] << 8) | b[pos + 9]));
            }
        }

        private static int be32(byte[] b, int i) { return i + 4 <= b.Length ? (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3] : 0; }

        public override int Width { get { return width; } }
        public override int Height { get { return height; } }
        public Layer[] Layers { get { return new Layer[layers]; } }
    }
}

namespace Aspose.Imaging.FileFormats.Cad
{
    public class CadLayer { }

    /// <summary>A CAD drawing; a DXF's layer table is counted, nothing is drawn.</summary>
    public class CadImage : Image
    {
        private readonly int layers;

        internal CadImage(byte[] b)
        {
            // DWG and binary files keep zero layers here, whereas Aspose reads their layers too.
            if (b.Length > 0 && !TextOf.IsOle(b) && !Encoding.ASCII.GetString(b, 0, Math.Min(6, b.Length)).StartsWith("AC10"))
            {
                var lines = TextOf.Decode(b).Replace("\r", "").Split('\n').Select(l => l.Trim()).ToList();
                bool inTable = false;
                for (int i = 0; i + 1 < lines.Count; i += 2)
                {
                    if (lines[i] != "0") continue;
                    if (lines[i + 1] == "TABLE" && i + 3 < lines.Count && lines[i + 3] == "LAYER") inTable = true;
                    else if (lines[i + 1] == "ENDTAB") inTable = false;
                    else if (inTable && lines[i + 1] == "LAYER") layers++;
                }
            }
        }

        public System.Collections.Generic.List<CadLayer> Layers { get { return Enumerable.Range(0, layers).Select(i => new CadLayer()).ToList(); } }

        internal override System.Collections.Generic.List<Page> PdfPages(ImageOptions.PdfOptions o)
        {
            var r = o?.VectorRasterizationOptions;
            return r != null && r.PageWidth > 0 && r.PageHeight > 0 ? Layout.NamingPage(path, r.PageWidth, r.PageHeight) : Layout.NamingPage(path);
        }
    }
}
