// A stand-in for Aspose.Slides: only the members the suite calls. A presentation is read as the text of
// its slides (pptx slide XML); each slide becomes one page of the slide's size, written as PDF through
// PDFsharp or printed through System.Drawing.Printing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Aspose.StandIn;

namespace Aspose.Slides
{
    /// <summary>Licence call of the suite: records nothing and reads no file.</summary>
    public class License
    {
        /// <summary>
        /// Aspose.Slides throws when the licence cannot be found; this stub never throws.
        /// </summary>
        public void SetLicense(string licenseName) { }
    }

    public enum ShapeType { Rectangle, Ellipse }
    public enum FillType { NotDefined, NoFill, Solid }

    public class ColorFormat
    {
        public Color Color { get; set; }
    }

    public class FillFormat
    {
        public FillType FillType { get; set; }
        public ColorFormat SolidFillColor { get; } = new ColorFormat();
    }

    public class PortionFormat
    {
        public FillFormat FillFormat { get; } = new FillFormat();
    }

    public class Portion
    {
        public PortionFormat PortionFormat { get; } = new PortionFormat();
    }

    public class Paragraph
    {
        public List<Portion> Portions { get; } = new List<Portion> { new Portion() };
    }

    public class TextFrame
    {
        internal string Text;
        public List<Paragraph> Paragraphs { get; } = new List<Paragraph> { new Paragraph() };
    }

    public class ShapeStyle
    {
        public ColorFormat LineColor { get; } = new ColorFormat();
    }

    public interface IAutoShape
    {
        TextFrame AddTextFrame(string text);
        TextFrame TextFrame { get; }
        ShapeStyle ShapeStyle { get; }
        FillFormat FillFormat { get; }
    }

    internal class AutoShape : IAutoShape
    {
        public TextFrame TextFrame { get; private set; }
        public ShapeStyle ShapeStyle { get; } = new ShapeStyle();
        public FillFormat FillFormat { get; } = new FillFormat();

        public TextFrame AddTextFrame(string text)
        {
            TextFrame = new TextFrame { Text = text };
            return TextFrame;
        }
    }

    public class ShapeCollection
    {
        internal readonly List<AutoShape> items = new List<AutoShape>();

        /// <summary>
        /// The shape type, position and size are ignored in this stub, while Aspose.Slides places
        /// the shape by them; only its text frame reaches the page.
        /// </summary>
        public IAutoShape AddAutoShape(ShapeType shapeType, float x, float y, float width, float height)
        {
            var s = new AutoShape();
            items.Add(s);
            return s;
        }
    }

    public interface ISlide
    {
        ShapeCollection Shapes { get; }
    }

    public interface ILayoutSlide { }

    internal class Slide : ISlide, ILayoutSlide
    {
        internal readonly List<string> lines;
        internal Slide(List<string> lines) { this.lines = lines; }
        public ShapeCollection Shapes { get; } = new ShapeCollection();
    }

    public class SlideCollection
    {
        internal readonly List<Slide> items = new List<Slide>();
        public int Count { get { return items.Count; } }
        public ISlide this[int index] { get { return items[index]; } }

        /// <summary>
        /// The layout is ignored here, unlike Aspose.Slides, where the new slide takes that layout.
        /// </summary>
        public ISlide InsertEmptySlide(int index, ILayoutSlide layout)
        {
            var s = new Slide(new List<string>());
            items.Insert(index, s);
            return s;
        }
    }

    public class LayoutSlideCollection
    {
        internal readonly List<Slide> items = new List<Slide>();
        public int Count { get { return items.Count; } }
        public ILayoutSlide this[int index] { get { return items[index]; } }
    }

    public class SlideSize
    {
        public SizeF Size { get; internal set; } = new SizeF(720, 540);
    }

    public class Presentation
    {
        private readonly string path;
        public SlideCollection Slides { get; } = new SlideCollection();
        public LayoutSlideCollection LayoutSlides { get; } = new LayoutSlideCollection();
        public SlideSize SlideSize { get; } = new SlideSize();

        public Presentation(string file)
        {
            path = file;
            byte[] b = File.ReadAllBytes(file);
            if (TextOf.IsZip(b))
            {
                using (var zip = new ZipArchive(new MemoryStream(b), ZipArchiveMode.Read))
                {
                    readPptx(zip);
                }
            }
            if (Slides.Count == 0)
            {
                Slides.items.Add(new Slide(Layout.NamingPage(file).SelectMany(p => p.Texts).Select(t => t.Text).ToList()));
            }
        }

        private void readPptx(ZipArchive zip)
        {
            XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
            XNamespace p = "http://schemas.openxmlformats.org/presentationml/2006/main";
            var pres = zip.GetEntry("ppt/presentation.xml");
            if (pres != null)
            {
                var sz = XDocument.Load(pres.Open()).Descendants(p + "sldSz").FirstOrDefault();
                if (sz != null) SlideSize.Size = new SizeF((long)sz.Attribute("cx") / 12700f, (long)sz.Attribute("cy") / 12700f);
            }
            var slides = zip.Entries.Where(e => Regex.IsMatch(e.FullName, @"^ppt/slides/slide\d+\.xml$"))
                .OrderBy(e => int.Parse(Regex.Match(e.FullName, @"\d+").Value));
            foreach (var e in slides)
            {
                var lines = XDocument.Load(e.Open()).Descendants(a + "p").Select(par => string.Concat(par.Descendants(a + "t").Select(t => t.Value))).ToList();
                Slides.items.Add(new Slide(lines));
            }
            foreach (var e in zip.Entries.Where(e => Regex.IsMatch(e.FullName, @"^ppt/slideLayouts/slideLayout\d+\.xml$")))
            {
                LayoutSlides.items.Add(new Slide(new List<string>()));
            }
        }

        /// <summary>One page a slide; text that overflows the slide goes on to further pages.</summary>
        internal List<Page> Pages()
        {
            var pages = new List<Page>();
            foreach (Slide s in Slides.items)
            {
                var lines = s.lines.Concat(s.Shapes.items.Where(x => x.TextFrame != null).Select(x => x.TextFrame.Text)).ToList();
                pages.AddRange(Layout.Flow(lines, SlideSize.Size.Width, SlideSize.Size.Height, 36, 36, 36, 36, 18));
            }
            return pages;
        }

        public void Save(string fname, Export.SaveFormat format)
        {
            // Only PDF is written in this stub; Aspose.Slides also saves Pptx and Ppt.
            if (format != Export.SaveFormat.Pdf) throw new NotSupportedException("The stand-in writes presentations as PDF only.");
            PdfOut.Write(Pages(), fname);
        }

        public void Print(PrinterSettings printerSettings)
        {
            Print(printerSettings, Path.GetFileNameWithoutExtension(path));
        }

        public void Print(PrinterSettings printerSettings, string presName)
        {
            Render.Print(Pages(), printerSettings, printerSettings.DefaultPageSettings, presName);
        }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat { Pdf, Pptx, Ppt }
}
