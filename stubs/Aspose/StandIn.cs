// A stand-in for the Aspose document libraries: the shared engine behind the stand-in's Words, Pdf,
// Cells, Slides, Imaging and Email classes. A document is held as pages of placed text and images;
// PDFsharp writes them as PDF, PdfPig reads existing PDFs back into pages, and System.Drawing.Printing
// prints them to the printer that the settings name; LibTiff.NET writes multi-page TIFFs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BitMiracle.LibTiff.Classic;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.StandIn
{
    /// <summary>One line of text placed on a page; X and Y are the top-left corner in points.</summary>
    internal sealed class TextItem
    {
        public double X, Y, Size;
        public bool Bold;
        public string Text;
        public Color Color = Color.Black;
    }

    /// <summary>An image placed on a page, kept as PNG or JPEG bytes; position and size in points.</summary>
    internal sealed class ImageItem
    {
        public double X, Y, Width, Height;
        public byte[] Data;
    }

    /// <summary>One page of a document: its size in points and what is placed on it.</summary>
    internal sealed class Page
    {
        public double Width, Height;
        public readonly List<TextItem> Texts = new List<TextItem>();
        public readonly List<ImageItem> Images = new List<ImageItem>();

        public Page(double w, double h) { Width = w; Height = h; }

        public bool IsBlank { get { return Images.Count == 0 && Texts.All(t => t.Text.Trim().Length == 0); } }
    }

    /// <summary>Gives PDFsharp the DejaVu fonts of Debian's fonts-dejavu-core for every family name.</summary>
    internal sealed class FontResolver : IFontResolver
    {
        public const string FontDir = "/usr/share/fonts/truetype/dejavu/";
        private static readonly object oLock = new object();

        public static void Ensure()
        {
            lock (oLock)
            {
                if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new FontResolver();
            }
        }

        /// <summary>fonts-dejavu-core holds upright faces only: italic is simulated.</summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string face = familyName != null && familyName.ToLower().Contains("mono") ? "DejaVuSansMono" : "DejaVuSans";
            return new FontResolverInfo(face + (isBold ? "-Bold" : ""), false, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(FontDir + faceName + ".ttf");
        }
    }

    /// <summary>Flows text into pages.</summary>
    internal static class Layout
    {
        public const double FontSize = 11;
        public const double LineFactor = 1.25;

        /// <summary>
        /// Lays paragraphs out on pages of the given size and margins (points), wrapping words to the
        /// text width. A form feed in a paragraph starts a new page. Gives at least one page.
        /// </summary>
        public static List<Page> Flow(IEnumerable<string> paragraphs, double w, double h, double left, double top, double right, double bottom, double size = FontSize)
        {
            FontResolver.Ensure();
            var pages = new List<Page>();
            Page page = new Page(w, h);
            pages.Add(page);
            double lineH = size * LineFactor;
            double maxW = Math.Max(w - left - right, size * 4);
            double y = top;
            XFont font = new XFont("DejaVu Sans", size);
            XGraphics measure = XGraphics.CreateMeasureContext(new XSize(w, h), XGraphicsUnit.Point, XPageDirection.Downwards);
            foreach (string paragraph in paragraphs)
            {
                string[] parts = (paragraph ?? "").Replace("\t", "    ").Split('\f');
                for (int p = 0; p < parts.Length; p++)
                {
                    if (p > 0)
                    {
                        page = new Page(w, h);
                        pages.Add(page);
                        y = top;
                    }
                    foreach (string line in wrap(parts[p], maxW, font, measure))
                    {
                        if (y + lineH > h - bottom && y > top)
                        {
                            page = new Page(w, h);
                            pages.Add(page);
                            y = top;
                        }
                        if (line.Length > 0) page.Texts.Add(new TextItem { X = left, Y = y, Size = size, Text = line });
                        y += lineH;
                    }
                }
            }
            return pages;
        }

        private static IEnumerable<string> wrap(string text, double maxW, XFont font, XGraphics measure)
        {
            if (text.Length == 0)
            {
                yield return "";
                yield break;
            }
            string line = "";
            foreach (string word in text.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (measure.MeasureString(candidate, font).Width <= maxW)
                {
                    line = candidate;
                    continue;
                }
                if (line.Length > 0) yield return line;
                line = word;
                // A word wider than the line is cut by characters.
                while (line.Length > 1 && measure.MeasureString(line, font).Width > maxW)
                {
                    int n = line.Length - 1;
                    while (n > 1 && measure.MeasureString(line.Substring(0, n), font).Width > maxW) n--;
                    yield return line.Substring(0, n);
                    line = line.Substring(n);
                }
            }
            yield return line;
        }

        /// <summary>A page that only names a file the stand-in cannot read.</summary>
        public static List<Page> NamingPage(string sPath, double w = 595.3, double h = 841.9)
        {
            return Flow(new[] { Path.GetFileName(sPath), "", "This file's format cannot be read here: " + sPath }, w, h, 72, 72, 72, 72);
        }
    }

    /// <summary>Writes pages as a PDF through PDFsharp.</summary>
    internal static class PdfOut
    {
        public static PdfDocument Build(IEnumerable<Page> pages)
        {
            FontResolver.Ensure();
            var doc = new PdfDocument();
            foreach (Page p in pages)
            {
                PdfPage pp = doc.AddPage();
                pp.Width = XUnit.FromPoint(p.Width);
                pp.Height = XUnit.FromPoint(p.Height);
                using (XGraphics g = XGraphics.FromPdfPage(pp))
                {
                    foreach (ImageItem im in p.Images)
                    {
                        using (XImage x = XImage.FromStream(new MemoryStream(im.Data)))
                        {
                            g.DrawImage(x, im.X, im.Y, im.Width, im.Height);
                        }
                    }
                    foreach (TextItem t in p.Texts)
                    {
                        var font = new XFont("DejaVu Sans", t.Size, t.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                        g.DrawString(t.Text, font, new XSolidBrush(XColor.FromArgb(t.Color.ToArgb())), new XPoint(t.X, t.Y), XStringFormats.TopLeft);
                    }
                }
            }
            return doc;
        }

        public static void Write(IEnumerable<Page> pages, string sPath, string sOwner = null, string sUser = null, bool bCompress = true)
        {
            using (PdfDocument doc = Build(pages))
            {
                doc.Options.CompressContentStreams = bCompress;
                if (!string.IsNullOrEmpty(sOwner)) doc.SecuritySettings.OwnerPassword = sOwner;
                if (!string.IsNullOrEmpty(sUser)) doc.SecuritySettings.UserPassword = sUser;
                doc.Save(sPath);
            }
        }
    }

    /// <summary>Reads an existing PDF back into pages of positioned words and images (PdfPig).</summary>
    internal static class PdfIn
    {
        public static int PageCount(string sPath)
        {
            using (var doc = UglyToad.PdfPig.PdfDocument.Open(sPath))
            {
                return doc.NumberOfPages;
            }
        }

        public static List<Page> Read(byte[] data)
        {
            var pages = new List<Page>();
            using (var doc = UglyToad.PdfPig.PdfDocument.Open(data))
            {
                foreach (var pg in doc.GetPages())
                {
                    var page = new Page(pg.Width, pg.Height);
                    foreach (var img in pg.GetImages())
                    {
                        byte[] bytes;
                        if (!img.TryGetPng(out bytes)) bytes = img.RawBytes.ToArray();
                        var b = img.Bounds;
                        page.Images.Add(new ImageItem { X = b.Left, Y = pg.Height - b.Top, Width = b.Width, Height = b.Height, Data = bytes });
                    }
                    foreach (var word in pg.GetWords())
                    {
                        var first = word.Letters.FirstOrDefault();
                        double size = first != null && first.PointSize > 0 ? first.PointSize : Layout.FontSize;
                        bool bold = first != null && first.FontName != null && first.FontName.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0;
                        // Placed by its baseline, the text's top lying one ascent (0.93 em in DejaVu Sans) above it.
                        double baseline = first != null ? first.StartBaseLine.Y : word.BoundingBox.Bottom;
                        page.Texts.Add(new TextItem { X = word.BoundingBox.Left, Y = pg.Height - baseline - size * 0.93, Size = size, Bold = bold, Text = word.Text });
                    }
                    pages.Add(page);
                }
            }
            return pages;
        }

        public static List<Page> Read(string sPath) { return Read(File.ReadAllBytes(sPath)); }
    }

    /// <summary>Draws pages with System.Drawing: onto printer pages and onto bitmaps.</summary>
    internal static class Render
    {
        /// <summary>
        /// Draws a page into target (in the graphics' page units, unitsPerPoint of them to a point).
        /// With fit the page is scaled to the target; centred or at the top left.
        /// </summary>
        public static void Draw(Graphics g, Page p, RectangleF target, float unitsPerPoint, bool fit, bool centreX, bool centreY)
        {
            float scale = unitsPerPoint;
            if (fit) scale = (float)Math.Min(target.Width / p.Width, target.Height / p.Height);
            float dx = target.X + (centreX ? (target.Width - (float)p.Width * scale) / 2 : 0);
            float dy = target.Y + (centreY ? (target.Height - (float)p.Height * scale) / 2 : 0);
            var state = g.Save();
            g.TranslateTransform(dx, dy);
            g.ScaleTransform(scale, scale);
            foreach (ImageItem im in p.Images)
            {
                try
                {
                    using (var ms = new MemoryStream(im.Data))
                    using (Image image = Image.FromStream(ms))
                    {
                        g.DrawImage(image, (float)im.X, (float)im.Y, (float)im.Width, (float)im.Height);
                    }
                }
                catch (ArgumentException) { }
            }
            foreach (TextItem t in p.Texts)
            {
                using (var font = new Font("DejaVu Sans", (float)t.Size, t.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.World))
                using (var brush = new SolidBrush(t.Color))
                {
                    g.DrawString(t.Text, font, brush, (float)t.X, (float)t.Y, StringFormat.GenericTypographic);
                }
            }
            g.Restore(state);
        }

        public static Bitmap ToBitmap(Page p, int dpi, double w = 0, double h = 0)
        {
            if (w <= 0) w = p.Width;
            if (h <= 0) h = p.Height;
            var bmp = new Bitmap(Math.Max(1, (int)(w * dpi / 72)), Math.Max(1, (int)(h * dpi / 72)));
            bmp.SetResolution(dpi, dpi);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.PageUnit = GraphicsUnit.Pixel;
                g.Clear(Color.White);
                Draw(g, p, new RectangleF(0, 0, bmp.Width, bmp.Height), dpi / 72f, w != p.Width || h != p.Height, false, false);
            }
            return bmp;
        }

        /// <summary>Writes the pages as one multi-page RGB TIFF (LZW) through LibTiff.NET.</summary>
        public static void Tiff(IList<Page> pages, string sPath, int dpi, bool skipBlank, double w = 0, double h = 0)
        {
            var use = pages.Where(p => !(skipBlank && p.IsBlank)).ToList();
            if (use.Count == 0) use = pages.Take(1).ToList();
            using (BitMiracle.LibTiff.Classic.Tiff tif = BitMiracle.LibTiff.Classic.Tiff.Open(sPath, "w"))
            {
                for (int i = 0; i < use.Count; i++)
                {
                    using (Bitmap bmp = ToBitmap(use[i], dpi, w, h))
                    {
                        tiffPage(tif, bmp, dpi, i, use.Count);
                    }
                }
            }
        }

        private static void tiffPage(BitMiracle.LibTiff.Classic.Tiff tif, Bitmap bmp, int dpi, int page, int pages)
        {
            tif.SetField(TiffTag.IMAGEWIDTH, bmp.Width);
            tif.SetField(TiffTag.IMAGELENGTH, bmp.Height);
            tif.SetField(TiffTag.SAMPLESPERPIXEL, 3);
            tif.SetField(TiffTag.BITSPERSAMPLE, 8);
            tif.SetField(TiffTag.ORIENTATION, BitMiracle.LibTiff.Classic.Orientation.TOPLEFT);
            tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
            tif.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
            tif.SetField(TiffTag.COMPRESSION, Compression.LZW);
            tif.SetField(TiffTag.ROWSPERSTRIP, bmp.Height);
            tif.SetField(TiffTag.XRESOLUTION, (double)dpi);
            tif.SetField(TiffTag.YRESOLUTION, (double)dpi);
            tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
            tif.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
            tif.SetField(TiffTag.PAGENUMBER, page, pages);
            BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                byte[] row = new byte[data.Stride];
                for (int y = 0; y < bmp.Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
                    // GDI+ rows are blue, green, red.
                    for (int x = 0; x < bmp.Width * 3; x += 3)
                    {
                        byte b = row[x]; row[x] = row[x + 2]; row[x + 2] = b;
                    }
                    tif.WriteScanline(row, y);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
            tif.WriteDirectory();
        }

        /// <summary>
        /// Prints the pages through System.Drawing.Printing to the printer ps names. A page range set
        /// in ps (PrintRange SomePages) is kept. Without fit, pages print at their own size.
        /// </summary>
        public static void Print(IList<Page> pages, PrinterSettings ps, PageSettings pgs, string sJobName, bool fit = true, bool centreX = true, bool centreY = true, QueryPageSettingsEventHandler query = null)
        {
            if (ps == null) ps = new PrinterSettings();
            int from = 0, to = pages.Count - 1;
            if (ps.PrintRange == PrintRange.SomePages)
            {
                from = Math.Max(0, ps.FromPage - 1);
                to = Math.Min(to, ps.ToPage > 0 ? ps.ToPage - 1 : to);
            }
            int current = from;
            using (var pd = new PrintDocument())
            {
                pd.PrinterSettings = ps;
                if (pgs != null) pd.DefaultPageSettings = pgs;
                pd.DocumentName = string.IsNullOrEmpty(sJobName) ? "document" : sJobName;
                pd.PrintController = new StandardPrintController();
                if (query != null) pd.QueryPageSettings += query;
                pd.PrintPage += (s, e) =>
                {
                    if (current <= to)
                    {
                        Page p = pages[current];
                        // Page bounds are in hundredths of an inch; Mono gives them unturned for a landscape page.
                        RectangleF bounds = e.PageBounds;
                        if (e.PageSettings.Landscape && bounds.Height > bounds.Width) bounds = new RectangleF(bounds.X, bounds.Y, bounds.Height, bounds.Width);
                        bool needFit = fit || p.Width * 100 / 72 > bounds.Width || p.Height * 100 / 72 > bounds.Height;
                        Draw(e.Graphics, p, bounds, 100f / 72f, needFit, centreX, centreY);
                    }
                    current++;
                    e.HasMorePages = current <= to;
                };
                pd.Print();
            }
        }
    }

    /// <summary>Takes the text out of text-like files.</summary>
    internal static class TextOf
    {
        public static bool IsOle(byte[] b)
        {
            return b.Length >= 8 && b[0] == 0xD0 && b[1] == 0xCF && b[2] == 0x11 && b[3] == 0xE0;
        }

        public static bool IsZip(byte[] b)
        {
            return b.Length >= 4 && b[0] == 0x50 && b[1] == 0x4B && b[2] == 0x03 && b[3] == 0x04;
        }

        /// <summary>Paragraphs of an HTML text, script and style dropped, block elements ending a line.</summary>
        public static List<string> Html(string html)
        {
            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(html ?? "");
            var sb = new StringBuilder();
            htmlNode(doc.DocumentNode, sb);
            return Lines(sb.ToString()).Select(l => System.Text.RegularExpressions.Regex.Replace(l, "[ \u00a0]+", " ").Trim()).ToList().TrimBlankRuns();
        }

        private static readonly HashSet<string> blocks = new HashSet<string> { "p", "div", "br", "tr", "li", "h1", "h2", "h3", "h4", "h5", "h6", "table", "pre", "blockquote", "hr", "ul", "ol", "section", "article", "header", "footer" };

        private static void htmlNode(HtmlAgilityPack.HtmlNode n, StringBuilder sb)
        {
            if (n.NodeType == HtmlAgilityPack.HtmlNodeType.Comment) return;
            if (n.NodeType == HtmlAgilityPack.HtmlNodeType.Text)
            {
                sb.Append(HtmlAgilityPack.HtmlEntity.DeEntitize(((HtmlAgilityPack.HtmlTextNode)n).Text).Replace("\r", "").Replace("\n", " "));
                return;
            }
            string name = n.Name.ToLower();
            if (name == "script" || name == "style" || name == "head" || name == "title") return;
            if (name == "td" || name == "th") sb.Append('\t');
            foreach (var c in n.ChildNodes) htmlNode(c, sb);
            if (blocks.Contains(name)) sb.Append('\n');
        }

        public static List<string> Lines(string s)
        {
            return (s ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').ToList();
        }

        private static List<string> TrimBlankRuns(this List<string> l)
        {
            var r = new List<string>();
            foreach (string s in l)
            {
                if (s.Length == 0 && (r.Count == 0 || r[r.Count - 1].Length == 0)) continue;
                r.Add(s);
            }
            while (r.Count > 0 && r[r.Count - 1].Length == 0) r.RemoveAt(r.Count - 1);
            return r;
        }

        /// <summary>Paragraphs of a word-processing file; null when the format can't be read here.</summary>
        public static List<string> Document(string sPath)
        {
            byte[] b = File.ReadAllBytes(sPath);
            string ext = Path.GetExtension(sPath).ToLower();
            if (IsZip(b))
            {
                using (var zip = new ZipArchive(new MemoryStream(b), ZipArchiveMode.Read))
                {
                    if (zip.GetEntry("word/document.xml") != null) return Docx(XDocument.Load(zip.GetEntry("word/document.xml").Open()));
                    if (zip.GetEntry("content.xml") != null) return Odf(XDocument.Load(zip.GetEntry("content.xml").Open()));
                }
                return null;
            }
            if (IsOle(b)) return null;
            string text = Decode(b);
            if (text.TrimStart().StartsWith("{\\rtf")) return Html(RtfPipe.Rtf.ToHtml(text));
            if (ext == ".mht" || ext == ".mhtml" || ext == ".eml") return Mime(MimeKit.MimeMessage.Load(new MemoryStream(b)));
            // An HTML file under another extension is read as HTML too.
            if (ext == ".htm" || ext == ".html" || ext == ".xhtml" || ext != ".txt" && System.Text.RegularExpressions.Regex.IsMatch(text, "^\\s*<(!doctype html|html|body)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return Html(text);
            return Lines(text);
        }

        public static string Decode(byte[] b)
        {
            using (var r = new StreamReader(new MemoryStream(b), Encoding.UTF8, true))
            {
                return r.ReadToEnd();
            }
        }

        public static List<string> Docx(XDocument x)
        {
            XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            var r = new List<string>();
            foreach (XElement p in x.Descendants(w + "p"))
            {
                var sb = new StringBuilder();
                foreach (XElement e in p.Descendants())
                {
                    if (e.Name == w + "t") sb.Append(e.Value);
                    else if (e.Name == w + "tab") sb.Append('\t');
                    else if (e.Name == w + "br") sb.Append((string)e.Attribute(w + "type") == "page" ? "\f" : "\n");
                }
                r.AddRange(sb.ToString().Split('\n'));
            }
            return r;
        }

        public static List<string> Odf(XDocument x)
        {
            XNamespace t = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
            return x.Descendants().Where(e => e.Name == t + "p" || e.Name == t + "h").Select(e => string.Concat(e.DescendantNodes().OfType<XText>().Select(n => n.Value))).ToList();
        }

        /// <summary>Header lines, then the text (or HTML) body of a mail.</summary>
        public static List<string> Mime(MimeKit.MimeMessage m)
        {
            var r = new List<string>();
            if (m.From.Count > 0) r.Add("From: " + m.From);
            if (m.To.Count > 0) r.Add("To: " + m.To);
            if (m.Cc.Count > 0) r.Add("Cc: " + m.Cc);
            r.Add("Subject: " + m.Subject);
            if (m.Date != DateTimeOffset.MinValue) r.Add("Date: " + m.Date.ToString("yyyy-MM-dd HH:mm"));
            var names = m.Attachments.Select(a => a.ContentDisposition?.FileName ?? a.ContentType.Name).Where(n => n != null).ToList();
            if (names.Count > 0) r.Add("Attachments: " + string.Join(", ", names));
            r.Add("");
            if (m.TextBody != null) r.AddRange(Lines(m.TextBody));
            else if (m.HtmlBody != null) r.AddRange(Html(m.HtmlBody));
            return r;
        }
    }
}
