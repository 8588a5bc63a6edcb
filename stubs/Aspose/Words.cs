// A stand-in for Aspose.Words: only the members the suite calls. A document is sections of paragraphs
// and floating images, laid out into pages by the stand-in's engine (StandIn.cs) and written as PDF
// through PDFsharp or printed through System.Drawing.Printing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.StandIn;

namespace Aspose.Words
{
    /// <summary>Licence call of the suite: records nothing and reads no file.</summary>
    public class License
    {
        /// <summary>
        /// In this stub this does nothing, unlike Aspose.Words, which loads the licence and throws
        /// when it cannot be found or is not valid.
        /// </summary>
        public void SetLicense(string licenseName) { }
    }

    public enum LoadFormat { Auto, Text, Mhtml, Html, Doc, Docx, Rtf, Odt }
    public enum SaveFormat { Pdf, Ps, Doc, Docx, Html, Text }
    public enum ProtectionType { NoProtection, ReadOnly, AllowOnlyRevisions, AllowOnlyComments, AllowOnlyFormFields }
    public enum Orientation { Portrait, Landscape }
    public enum BreakType { ParagraphBreak, PageBreak, SectionBreakNewPage }
    public enum HeaderFooterType { HeaderEven, HeaderPrimary, FooterEven, FooterPrimary, HeaderFirst, FooterFirst }
    public enum PaperSize { A3, A4, A5, B4, B5, Executive, Folio, Ledger, Legal, Letter, EnvelopeDL, Quarto, Statement, Tabloid, Paper10x14, Paper11x17, Custom }

    public static class ControlChar
    {
        public const string PageBreak = "\f";
    }

    public static class ConvertUtil
    {
        /// <summary>A resolution of 0 (none stated in the image file) counts as 96 dpi.</summary>
        public static double PixelToPoint(double pixels, double resolution) { return pixels * 72.0 / (resolution > 0 ? resolution : 96); }
        public static double InchToPoint(double inches) { return inches * 72.0; }
    }

    public class LoadOptions
    {
        public LoadFormat LoadFormat { get; set; }
        public Encoding Encoding { get; set; }
    }

    public class TextColumn
    {
        public double Width { get; set; }
    }

    public class TextColumnCollection
    {
        private readonly List<TextColumn> columns = new List<TextColumn> { new TextColumn() };
        public int Count { get { return columns.Count; } }
        public TextColumn this[int index] { get { return columns[index]; } }
    }

    public class PageSetup
    {
        private static readonly Dictionary<PaperSize, double[]> sizes = new Dictionary<PaperSize, double[]>
        {
            { PaperSize.A3, new[] { 841.9, 1190.55 } }, { PaperSize.A4, new[] { 595.3, 841.9 } }, { PaperSize.A5, new[] { 419.55, 595.3 } },
            { PaperSize.B4, new[] { 708.65, 1000.65 } }, { PaperSize.B5, new[] { 498.9, 708.65 } }, { PaperSize.Executive, new[] { 522.0, 756.0 } },
            { PaperSize.Folio, new[] { 612.0, 936.0 } }, { PaperSize.Ledger, new[] { 1224.0, 792.0 } }, { PaperSize.Legal, new[] { 612.0, 1008.0 } },
            { PaperSize.Letter, new[] { 612.0, 792.0 } }, { PaperSize.EnvelopeDL, new[] { 311.8, 623.6 } }, { PaperSize.Quarto, new[] { 609.5, 779.5 } },
            { PaperSize.Statement, new[] { 396.0, 612.0 } }, { PaperSize.Tabloid, new[] { 792.0, 1224.0 } }, { PaperSize.Paper10x14, new[] { 720.0, 1008.0 } },
            { PaperSize.Paper11x17, new[] { 792.0, 1224.0 } },
        };

        private PaperSize paper = PaperSize.Letter;
        public double PageWidth { get; set; } = 612;
        public double PageHeight { get; set; } = 792;
        public double TopMargin { get; set; } = 72;
        public double BottomMargin { get; set; } = 72;
        public double LeftMargin { get; set; } = 72;
        public double RightMargin { get; set; } = 72;
        public TextColumnCollection TextColumns { get; } = new TextColumnCollection();

        /// <summary>Setting the orientation turns the page so its longer side lies as asked.</summary>
        public Orientation Orientation
        {
            get { return PageWidth > PageHeight ? Orientation.Landscape : Orientation.Portrait; }
            set
            {
                if ((value == Orientation.Landscape) != (PageWidth > PageHeight) && PageWidth != PageHeight)
                {
                    double t = PageWidth; PageWidth = PageHeight; PageHeight = t;
                }
            }
        }

        public PaperSize PaperSize
        {
            get { return paper; }
            set
            {
                Orientation o = Orientation;
                paper = value;
                double[] s;
                if (sizes.TryGetValue(value, out s)) { PageWidth = s[0]; PageHeight = s[1]; Orientation = o; }
            }
        }

        internal PageSetup Copy()
        {
            return new PageSetup { paper = paper, PageWidth = PageWidth, PageHeight = PageHeight, TopMargin = TopMargin, BottomMargin = BottomMargin, LeftMargin = LeftMargin, RightMargin = RightMargin };
        }
    }

    public class PageInfo
    {
        public float WidthInPoints { get; internal set; }
        public float HeightInPoints { get; internal set; }
    }

    public abstract class Node
    {
        public virtual Node Clone(bool isCloneChildren) { return (Node)MemberwiseClone(); }
        internal virtual string Text { get { return ""; } }
    }

    public abstract class CompositeNode : Node
    {
        internal List<Node> children = new List<Node>();

        public Node AppendChild(Node newChild)
        {
            children.Add(newChild);
            return newChild;
        }

        public override Node Clone(bool isCloneChildren)
        {
            var c = (CompositeNode)MemberwiseClone();
            c.children = isCloneChildren ? children.Select(n => n.Clone(true)).ToList() : new List<Node>();
            return c;
        }

        internal override string Text { get { return string.Concat(children.Select(n => n.Text)); } }
    }

    public class Run : Node
    {
        private readonly string text;
        public Run(DocumentBase doc, string text) { this.text = text; }
        internal override string Text { get { return text; } }
    }

    public class Paragraph : CompositeNode
    {
        public Paragraph(DocumentBase doc) { }
        internal Paragraph(string text) { children.Add(new Run(null, text)); }
    }

    public class HeaderFooter : CompositeNode
    {
        public HeaderFooterType HeaderFooterType { get; }
        public HeaderFooter(DocumentBase doc, HeaderFooterType headerFooterType) { HeaderFooterType = headerFooterType; }
    }

    public class HeaderFooterCollection
    {
        private readonly List<HeaderFooter> items = new List<HeaderFooter>();
        public HeaderFooter this[HeaderFooterType headerFooterType] { get { return items.FirstOrDefault(h => h.HeaderFooterType == headerFooterType); } }
        public void Add(Node node) { items.Add((HeaderFooter)node); }
        internal IEnumerable<HeaderFooter> All { get { return items; } }
    }

    /// <summary>A floating image placed on the first page of its section.</summary>
    internal class FloatingImage : Node
    {
        public byte[] Data;
        public double Left, Top, Width, Height;
    }

    public class Section : CompositeNode
    {
        public Section(DocumentBase doc) { Document = doc; }
        public PageSetup PageSetup { get; internal set; } = new PageSetup();
        public HeaderFooterCollection HeadersFooters { get; } = new HeaderFooterCollection();
        public DocumentBase Document { get; }
    }

    public class SectionCollection : IEnumerable<Section>
    {
        internal readonly List<Section> items = new List<Section>();
        public int Count { get { return items.Count; } }
        public Section this[int index] { get { return items[index]; } }
        public IEnumerator<Section> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public abstract class DocumentBase : CompositeNode { }

    public class Document : DocumentBase
    {
        private readonly SectionCollection sections = new SectionCollection();
        public SectionCollection Sections { get { return sections; } }

        public Document()
        {
            sections.items.Add(new Section(this));
        }

        public Document(string fileName) : this(fileName, new LoadOptions()) { }

        public Document(string fileName, LoadOptions loadOptions) : this()
        {
            List<string> paragraphs;
            if (loadOptions != null && loadOptions.LoadFormat == LoadFormat.Text) paragraphs = TextOf.Lines(File.ReadAllText(fileName, loadOptions.Encoding ?? Encoding.UTF8));
            else if (loadOptions != null && loadOptions.LoadFormat == LoadFormat.Mhtml) paragraphs = TextOf.Mime(MimeKit.MimeMessage.Load(fileName));
            else paragraphs = TextOf.Document(fileName);
            if (paragraphs == null)
            {
                paragraphs = Layout.NamingPage(fileName).SelectMany(p => p.Texts).Select(t => t.Text).ToList();
            }
            add(paragraphs);
        }

        public Document(Stream stream, LoadOptions loadOptions) : this()
        {
            if (stream.CanSeek) stream.Position = 0;
            // Here every stream other than MHTML is read as plain text, whatever the load format
            // says, unlike Aspose.Words, which reads the stream in its own format.
            if (loadOptions != null && loadOptions.LoadFormat == LoadFormat.Mhtml)
            {
                add(TextOf.Mime(MimeKit.MimeMessage.Load(stream)));
            }
            else
            {
                using (var r = new StreamReader(stream, loadOptions?.Encoding ?? Encoding.UTF8, true, 4096, true))
                {
                    add(TextOf.Lines(r.ReadToEnd()));
                }
            }
        }

        private void add(IEnumerable<string> paragraphs)
        {
            foreach (string p in paragraphs) sections.items[sections.Count - 1].AppendChild(new Paragraph(p));
        }

        internal Section LastSection { get { return sections.items[sections.Count - 1]; } }

        public new Node AppendChild(Node newChild)
        {
            if (newChild is Section) sections.items.Add((Section)newChild);
            else LastSection.AppendChild(newChild);
            return newChild;
        }

        /// <summary>
        /// Both do nothing in this stub, unlike Aspose.Words, where Protect stores the protection
        /// type and password with the document and Unprotect removes them.
        /// </summary>
        public void Unprotect() { }
        public void Protect(ProtectionType type, string password) { }

        /// <summary>Deleted text is left out when a file is read, so the text already shows every revision accepted.</summary>
        public void AcceptAllRevisions() { }

        internal List<Page> Pages()
        {
            var pages = new List<Page>();
            foreach (Section s in sections)
            {
                PageSetup ps = s.PageSetup;
                var texts = s.children.Where(n => !(n is FloatingImage)).Select(n => n.Text).ToList();
                List<Page> sp = texts.Count == 0 ? new List<Page> { new Page(ps.PageWidth, ps.PageHeight) } :
                    Layout.Flow(texts, ps.PageWidth, ps.PageHeight, ps.LeftMargin, ps.TopMargin, ps.RightMargin, ps.BottomMargin);
                foreach (FloatingImage im in s.children.OfType<FloatingImage>())
                {
                    sp[0].Images.Add(new ImageItem { X = im.Left, Y = im.Top, Width = im.Width, Height = im.Height, Data = im.Data });
                }
                // Header and footer text goes on every page of the section, centred at the top.
                string header = string.Join(" ", s.HeadersFooters.All.Select(h => h.Text).Where(t => t.Length > 0).Distinct());
                if (header.Length > 0)
                {
                    foreach (Page p in sp) p.Texts.Add(new TextItem { X = ps.LeftMargin, Y = Math.Max(4, ps.TopMargin / 3), Size = 9, Text = header, Color = System.Drawing.Color.Gray });
                }
                pages.AddRange(sp);
            }
            return pages;
        }

        public int PageCount { get { return Pages().Count; } }

        public PageInfo GetPageInfo(int pageIndex)
        {
            Page p = Pages()[pageIndex];
            return new PageInfo { WidthInPoints = (float)p.Width, HeightInPoints = (float)p.Height };
        }

        public void Save(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLower();
            // Here only .pdf and .ps pick their own format, and every other extension, .docx and
            // .html included, writes plain text; Aspose.Words picks the matching format from the
            // extension.
            Save(fileName, ext == ".pdf" ? SaveFormat.Pdf : ext == ".ps" ? SaveFormat.Ps : SaveFormat.Text);
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            if (saveFormat == SaveFormat.Pdf) Save(fileName, new Saving.PdfSaveOptions());
            else if (saveFormat == SaveFormat.Ps)
            {
                // PostScript comes from printing to a file.
                var ps = new System.Drawing.Printing.PrinterSettings { PrintToFile = true, PrintFileName = fileName };
                Render.Print(Pages(), ps, null, Path.GetFileNameWithoutExtension(fileName));
            }
            else
            {
                // Any other format is written as the document's text, which reading the file back gives again.
                File.WriteAllText(fileName, string.Join("\r\n", sections.SelectMany(s => s.children).Where(n => !(n is FloatingImage)).Select(n => n.Text)), Encoding.UTF8);
            }
        }

        public void Save(string fileName, Saving.SaveOptions saveOptions)
        {
            // In this stub any options write a PDF, and only the passwords and text compression
            // are used; Aspose.Words saves in the format the options belong to and applies the
            // other settings too, such as compliance and downsampling.
            var o = saveOptions as Saving.PdfSaveOptions;
            PdfOut.Write(Pages(), fileName, o?.EncryptionDetails?.OwnerPassword, o?.EncryptionDetails?.UserPassword, o == null || o.TextCompression != Saving.PdfTextCompression.None);
        }

        public void Print(System.Drawing.Printing.PrinterSettings printerSettings, string documentName)
        {
            Render.Print(Pages(), printerSettings, printerSettings.DefaultPageSettings, documentName);
        }
    }

    public class DocumentBuilder
    {
        private readonly Document doc;
        public DocumentBuilder(Document doc) { this.doc = doc; }

        public PageSetup PageSetup { get { return doc.LastSection.PageSetup; } }

        public void InsertBreak(BreakType breakType)
        {
            if (breakType == BreakType.SectionBreakNewPage)
            {
                var s = new Section(doc) { PageSetup = PageSetup.Copy() };
                doc.Sections.items.Add(s);
            }
            else if (breakType == BreakType.PageBreak) doc.LastSection.AppendChild(new Paragraph(ControlChar.PageBreak));
            else doc.LastSection.AppendChild(new Paragraph(""));
        }

        /// <summary>Places the image's current frame at left/top (points) in the given size.</summary>
        public Drawing.Shape InsertImage(System.Drawing.Image image, Drawing.RelativeHorizontalPosition horzPos, double left, Drawing.RelativeVerticalPosition vertPos, double top, double width, double height, Drawing.WrapType wrapType)
        {
            byte[] data;
            using (var bmp = new System.Drawing.Bitmap(image))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                data = ms.ToArray();
            }
            if (horzPos == Drawing.RelativeHorizontalPosition.Margin) left += PageSetup.LeftMargin;
            if (vertPos == Drawing.RelativeVerticalPosition.Margin) top += PageSetup.TopMargin;
            doc.LastSection.AppendChild(new FloatingImage { Data = data, Left = left, Top = top, Width = width, Height = height });
            return new Drawing.Shape(doc, Drawing.ShapeType.Image) { Width = width, Height = height, WrapType = wrapType };
        }

        public void InsertHtml(string html)
        {
            foreach (string p in TextOf.Html(html)) doc.LastSection.AppendChild(new Paragraph(p));
        }
    }
}

namespace Aspose.Words.Drawing
{
    public enum RelativeHorizontalPosition { Margin, Page, Column, Character }
    public enum RelativeVerticalPosition { Margin, Page, Paragraph, Line }
    public enum WrapType { None, Inline, TopBottom, Square, Tight, Through }
    public enum ShapeType { Rectangle, Image, TextPlainText }
    public enum VerticalAlignment { None, Top, Center, Bottom }
    public enum HorizontalAlignment { None, Left, Center, Right }

    public class TextPath
    {
        public string Text { get; set; } = "";
        public string FontFamily { get; set; }
        public double Size { get; set; }
    }

    public class Fill
    {
        public System.Drawing.Color Color { get; set; }
    }

    public class Stroke
    {
        public System.Drawing.Color Color { get; set; }
    }

    /// <summary>A shape; a text shape adds its text to the paragraph it is in.</summary>
    public class Shape : Node
    {
        public Shape(DocumentBase doc, ShapeType shapeType) { }
        public TextPath TextPath { get; } = new TextPath();
        public Fill Fill { get; } = new Fill();
        public Stroke Stroke { get; } = new Stroke();
        public double Width { get; set; }
        public double Height { get; set; }
        public RelativeHorizontalPosition RelativeHorizontalPosition { get; set; }
        public RelativeVerticalPosition RelativeVerticalPosition { get; set; }
        public WrapType WrapType { get; set; }
        public bool AllowOverlap { get; set; }
        public bool BehindText { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        internal override string Text { get { return TextPath.Text; } }
    }
}

namespace Aspose.Words.Saving
{
    public enum PdfCompliance { Pdf15, Pdf17, Pdf20, PdfA1a, PdfA1b, PdfA2a, PdfA2u, PdfA4, PdfUa1 }
    public enum PdfEncryptionAlgorithm { RC4_40, RC4_128 }
    public enum PdfTextCompression { None, Flate }

    public abstract class SaveOptions { }

    public class DownsampleOptions
    {
        public bool DownsampleImages { get; set; } = true;
        public int Resolution { get; set; } = 220;
    }

    public class PdfEncryptionDetails
    {
        public PdfEncryptionDetails(string ownerPassword, string userPassword, PdfEncryptionAlgorithm encryptionAlgorithm)
        {
            OwnerPassword = ownerPassword;
            UserPassword = userPassword;
            EncryptionAlgorithm = encryptionAlgorithm;
        }
        public string OwnerPassword { get; }
        public string UserPassword { get; }
        public PdfEncryptionAlgorithm EncryptionAlgorithm { get; }
    }

    /// <summary>PDF options; the stand-in honours the passwords and the text compression.</summary>
    public class PdfSaveOptions : SaveOptions
    {
        public DownsampleOptions DownsampleOptions { get; } = new DownsampleOptions();
        public bool EmbedFullFonts { get; set; }
        public int JpegQuality { get; set; } = 95;
        public PdfCompliance Compliance { get; set; } = PdfCompliance.Pdf17;
        public PdfEncryptionDetails EncryptionDetails { get; set; }
        public PdfTextCompression TextCompression { get; set; } = PdfTextCompression.Flate;
    }
}
