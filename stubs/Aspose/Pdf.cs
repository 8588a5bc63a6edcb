// A stand-in for Aspose.Pdf (Document, HtmlLoadOptions, TextStamp, Devices, Facades and the old
// Generator API): only the members the suite calls. PDFsharp opens, stamps and writes PDFs; PdfPig reads
// their pages back for printing (System.Drawing.Printing) and for TIFF output.
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Aspose.StandIn;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    /// <summary>Licence call of the suite: records nothing and reads no file.</summary>
    public class License
    {
        /// <summary>
        /// No licence file is needed here, unlike Aspose, which throws when it cannot load one.
        /// </summary>
        public void SetLicense(string licenseName) { }
    }

    public enum HorizontalAlignment { None, Left, Center, Right }
    public enum VerticalAlignment { None, Top, Center, Bottom }

    /// <summary>Page sizes in points.</summary>
    public class PageSize
    {
        public double Width { get; }
        public double Height { get; }
        private PageSize(double w, double h) { Width = w; Height = h; }
        public static PageSize A0 { get; } = new PageSize(2384, 3370);
        public static PageSize A1 { get; } = new PageSize(1684, 2384);
        public static PageSize A2 { get; } = new PageSize(1191, 1684);
        public static PageSize A3 { get; } = new PageSize(842, 1191);
        public static PageSize A4 { get; } = new PageSize(595, 842);
        public static PageSize A5 { get; } = new PageSize(420, 595);
        public static PageSize A6 { get; } = new PageSize(297, 420);
        public static PageSize B5 { get; } = new PageSize(499, 709);
        public static PageSize PageLegal { get; } = new PageSize(612, 1008);
        public static PageSize PageLedger { get; } = new PageSize(1224, 792);
        public static PageSize PageLetter { get; } = new PageSize(612, 792);
        public static PageSize P11x17 { get; } = new PageSize(792, 1224);
    }

    public sealed class Color
    {
        internal readonly System.Drawing.Color c;
        private Color(System.Drawing.Color c) { this.c = c; }
        public static Color Black { get; } = new Color(System.Drawing.Color.Black);
        public static Color Gray { get; } = new Color(System.Drawing.Color.Gray);
    }

    public class MarginInfo
    {
        public MarginInfo() : this(72, 72, 72, 72) { }
        public MarginInfo(double left, double bottom, double right, double top) { Left = left; Bottom = bottom; Right = right; Top = top; }
        public double Left { get; set; }
        public double Bottom { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
    }

    public class PageInfo
    {
        public double Width { get; set; } = 595;
        public double Height { get; set; } = 842;
        public bool IsLandscape { get; set; }
        public MarginInfo Margin { get; set; } = new MarginInfo();
    }

    public class HtmlLoadOptions
    {
        public PageInfo PageInfo { get; } = new PageInfo();
    }

    public class Rectangle
    {
        public Rectangle(double llx, double lly, double urx, double ury) { LLX = llx; LLY = lly; URX = urx; URY = ury; }
        public double LLX { get; }
        public double LLY { get; }
        public double URX { get; }
        public double URY { get; }
        public double Width { get { return URX - LLX; } }
        public double Height { get { return URY - LLY; } }
    }

    public abstract class Stamp
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        internal abstract void Put(PdfSharp.Pdf.PdfPage page);
    }

    public class TextStamp : Stamp
    {
        public TextStamp(string value) { Value = value; }
        public string Value { get; set; }
        public Text.TextState TextState { get; } = new Text.TextState();

        /// <summary>Draws the text over the page content at the stamp's alignment.</summary>
        internal override void Put(PdfSharp.Pdf.PdfPage page)
        {
            FontResolver.Ensure();
            double size = TextState.FontSize > 0 ? TextState.FontSize : 14;
            // Only the bold flag is read; italic text is drawn upright here, unlike Aspose.
            var font = new XFont(TextState.Font?.FontName ?? "DejaVu Sans", size, (TextState.FontStyle & Text.FontStyles.Bold) != 0 ? XFontStyleEx.Bold : XFontStyleEx.Regular);
            using (XGraphics g = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
            {
                XSize ts = g.MeasureString(Value, font);
                double w = page.Width.Point, h = page.Height.Point;
                double x = HorizontalAlignment == HorizontalAlignment.Center ? (w - ts.Width) / 2 : HorizontalAlignment == HorizontalAlignment.Right ? w - ts.Width : 0;
                double y = VerticalAlignment == VerticalAlignment.Center ? (h - ts.Height) / 2 : VerticalAlignment == VerticalAlignment.Bottom ? h - ts.Height : 0;
                var colour = (TextState.ForegroundColor ?? Color.Black).c;
                g.DrawString(Value, font, new XSolidBrush(XColor.FromArgb(colour.ToArgb())), new XPoint(x, y), XStringFormats.TopLeft);
            }
        }
    }

    public class Page
    {
        internal readonly PdfSharp.Pdf.PdfPage page;
        internal Page(PdfSharp.Pdf.PdfPage page) { this.page = page; }

        public Rectangle TrimBox
        {
            get
            {
                var b = page.TrimBox.IsEmpty ? page.MediaBox : page.TrimBox;
                return new Rectangle(b.X1, b.Y1, b.X2, b.Y2);
            }
        }

        public void AddStamp(Stamp stamp) { stamp.Put(page); }
    }

    public class PageCollection
    {
        private readonly PdfSharp.Pdf.PdfDocument doc;
        internal PageCollection(PdfSharp.Pdf.PdfDocument doc) { this.doc = doc; }
        public int Count { get { return doc.PageCount; } }

        /// <summary>Pages count from 1.</summary>
        public Page this[int index] { get { return new Page(doc.Pages[index - 1]); } }

        public Page Add()
        {
            var p = doc.AddPage();
            p.Width = XUnit.FromPoint(595);
            p.Height = XUnit.FromPoint(842);
            return new Page(p);
        }
    }

    public class Document : IDisposable
    {
        internal PdfSharp.Pdf.PdfDocument doc;

        public Document(string filename)
        {
            doc = PdfReader.Open(new MemoryStream(File.ReadAllBytes(filename)), PdfDocumentOpenMode.Modify);
        }

        /// <summary>Lays the text of an HTML file out on pages of the options' size and margins.</summary>
        public Document(string filename, HtmlLoadOptions options)
        {
            PageInfo pi = options.PageInfo;
            double w = pi.Width, h = pi.Height;
            if (pi.IsLandscape && h > w) { double t = w; w = h; h = t; }
            // Only text survives: images, tables and styling are dropped, whereas Aspose renders
            // the HTML layout.
            var pages = Layout.Flow(TextOf.Html(File.ReadAllText(filename)), w, h, pi.Margin.Left, pi.Margin.Top, pi.Margin.Right, pi.Margin.Bottom);
            doc = PdfOut.Build(pages);
        }

        public PageCollection Pages { get { return new PageCollection(doc); } }
        public PageInfo PageInfo { get; } = new PageInfo();

        public void Save(string outputFileName) { doc.Save(outputFileName); }

        internal byte[] Bytes()
        {
            var ms = new MemoryStream();
            doc.Save(ms, false);
            return ms.ToArray();
        }

        public void Dispose() { doc.Dispose(); }
    }
}

namespace Aspose.Pdf.Text
{
    [Flags]
    public enum FontStyles { Regular = 0, Bold = 1, Italic = 2 }

    public class Font
    {
        internal Font(string name) { FontName = name; }
        public string FontName { get; }
    }

    public static class FontRepository
    {
        public static Font FindFont(string fontName) { return new Font(fontName); }
    }

    public class TextState
    {
        public Font Font { get; set; }
        public FontStyles FontStyle { get; set; }
        public Color ForegroundColor { get; set; }
        public float FontSize { get; set; }
    }
}

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        public Resolution(int value) { X = value; Y = value; }
        public int X { get; }
        public int Y { get; }
    }

    public class TiffSettings
    {
        public bool SkipBlankPages { get; set; }
    }

    /// <summary>Renders every page of a document into one multi-frame TIFF.</summary>
    public class TiffDevice
    {
        private readonly PageSize size;
        private readonly Resolution res;
        private readonly TiffSettings settings;

        public TiffDevice(Resolution resolution, TiffSettings settings) : this(null, resolution, settings) { }
        public TiffDevice(PageSize pageSize, Resolution resolution, TiffSettings settings) { size = pageSize; res = resolution; this.settings = settings; }

        public void Process(Document document, string outputFile)
        {
            Render.Tiff(PdfIn.Read(document.Bytes()), outputFile, res.X, settings.SkipBlankPages, size?.Width ?? 0, size?.Height ?? 0);
        }
    }
}

namespace Aspose.Pdf.Facades
{
    public class PdfFileInfo
    {
        private readonly string path;
        public PdfFileInfo(string inputFile) { path = inputFile; }
        public int NumberOfPages { get { return PdfIn.PageCount(path); } }
        public void Close() { }
    }

    /// <summary>Prints a PDF through System.Drawing.Printing, each page drawn from its text and images.</summary>
    public class PdfViewer : IDisposable
    {
        private string path;
        /// <summary>
        /// PrintPageDialog, Resolution and AutoRotate are stored but never read here: no page
        /// dialog shows and pages are not turned, whereas Aspose applies them.
        /// </summary>
        public bool PrintPageDialog { get; set; } = true;
        public int Resolution { get; set; } = 150;
        public bool AutoRotate { get; set; }
        public bool AutoResize { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Top;
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Left;
        public string PrinterJobName { get; set; }

        public void BindPdf(string srcFile) { path = srcFile; }

        public void PrintDocument() { PrintDocumentWithSettings(null, new PrinterSettings()); }

        public void PrintDocumentWithSettings(PageSettings pageSettings, PrinterSettings printerSettings)
        {
            print(path, pageSettings, printerSettings);
        }

        public void PrintLargePdf(string filePath, PrinterSettings printerSettings) { print(filePath, null, printerSettings); }

        public void PrintLargePdf(string filePath, PageSettings pageSettings, PrinterSettings printerSettings) { print(filePath, pageSettings, printerSettings); }

        private void print(string file, PageSettings pgs, PrinterSettings ps)
        {
            var pages = PdfIn.Read(file);
            string name = string.IsNullOrEmpty(PrinterJobName) ? Path.GetFileNameWithoutExtension(file) : PrinterJobName;
            Render.Print(pages, ps, pgs, name, AutoResize, HorizontalAlignment == HorizontalAlignment.Center, VerticalAlignment == VerticalAlignment.Center);
        }

        public void Close() { }
        public void Dispose() { }
    }
}

namespace Aspose.Pdf.Generator
{
    public enum ImageFileType { Bmp, Jpeg, Png, Gif, Tiff, None }

    public class Rectangle
    {
        public Rectangle(float left, float top, float width, float height) { Left = left; Top = top; Width = width; Height = height; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class HtmlInfo
    {
        public enum CharsetApplyingForceLevel { UseWhenImpossibleDetectFromContent, ApplyAlways }
        public string CharSet { get; set; }
        public CharsetApplyingForceLevel CharsetApplyingLevelOfForce { get; set; }
        public float PageWidth { get; set; } = 595;
        public float PageHeight { get; set; } = 842;
        public bool IsLandScape { get; set; }
    }

    public class MarginInfo
    {
        public float Top { get; set; } = 72;
        public float Bottom { get; set; } = 72;
        public float Left { get; set; } = 90;
        public float Right { get; set; } = 90;
    }

    public class PageSetup
    {
        public float PageWidth { get; set; } = 595;
        public float PageHeight { get; set; } = 842;
        public MarginInfo Margin { get; } = new MarginInfo();
    }

    public class PageInfo
    {
        public float PageWidth { get; set; }
        public float PageHeight { get; set; }
    }

    public class ImageInfo
    {
        public string File { get; set; }
        public ImageFileType ImageFileType { get; set; }
    }

    public class Image
    {
        public Image(Section section) { }
        public ImageInfo ImageInfo { get; } = new ImageInfo();
    }

    public class Paragraphs
    {
        internal readonly List<object> items = new List<object>();
        public void Add(object paragraph) { items.Add(paragraph); }
    }

    public class Section
    {
        public PageInfo PageInfo { get; } = new PageInfo();
        public Paragraphs Paragraphs { get; } = new Paragraphs();
    }

    public class Sections
    {
        internal readonly List<Section> items = new List<Section>();
        public Section Add()
        {
            var s = new Section();
            items.Add(s);
            return s;
        }
    }

    /// <summary>The old generator: bound HTML is laid out as text; each section gives a page of its images.</summary>
    public class Pdf
    {
        private string html;
        public HtmlInfo HtmlInfo { get; } = new HtmlInfo();
        public PageSetup PageSetup { get; } = new PageSetup();
        public Sections Sections { get; } = new Sections();

        /// <summary>
        /// basePath is ignored, so relative images and styles in the HTML are not resolved, unlike
        /// Aspose, which loads them from that folder.
        /// </summary>
        public void BindHTML(string htmlContent, string basePath) { html = htmlContent; }

        public void Save(string fileName)
        {
            var pages = new List<StandIn.Page>();
            if (html != null)
            {
                pages.AddRange(Layout.Flow(TextOf.Html(html), PageSetup.PageWidth, PageSetup.PageHeight, PageSetup.Margin.Left, PageSetup.Margin.Top, PageSetup.Margin.Right, PageSetup.Margin.Bottom));
            }
            foreach (Section s in Sections.items)
            {
                double w = s.PageInfo.PageWidth > 0 ? s.PageInfo.PageWidth : PageSetup.PageWidth;
                double h = s.PageInfo.PageHeight > 0 ? s.PageInfo.PageHeight : PageSetup.PageHeight;
                var page = new StandIn.Page(w, h);
                foreach (Image im in s.Paragraphs.items.OfType<Image>())
                {
                    byte[] data;
                    using (var img = System.Drawing.Image.FromFile(im.ImageInfo.File))
                    using (var bmp = new System.Drawing.Bitmap(img))
                    using (var ms = new MemoryStream())
                    {
                        bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        data = ms.ToArray();
                    }
                    page.Images.Add(new ImageItem { X = 0, Y = 0, Width = w, Height = h, Data = data });
                }
                pages.Add(page);
            }
            if (pages.Count == 0) pages.Add(new StandIn.Page(PageSetup.PageWidth, PageSetup.PageHeight));
            PdfOut.Write(pages, fileName);
        }
    }
}
