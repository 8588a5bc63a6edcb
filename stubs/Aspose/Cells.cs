// A stand-in for Aspose.Cells: only the members the suite calls. A workbook is read as the cell text
// of its sheets (xlsx worksheets and shared strings, csv rows), laid out one row a line by the stand-in's
// engine, written as PDF through PDFsharp and printed through System.Drawing.Printing.
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Aspose.StandIn;

namespace Aspose.Cells
{
    /// <summary>Licence call of the suite: records nothing and reads no file.</summary>
    public class License
    {
        public void SetLicense(string licenseName) { }
    }

    public enum SaveFormat { Pdf, Xlsx, Csv }
    public enum SheetType { Worksheet, Chart }
    public enum PageOrientationType { Portrait, Landscape }

    public class PageSetup
    {
        public PageOrientationType Orientation { get; set; }
        public bool BlackAndWhite { get; set; }
        public double BottomMarginInch { get; set; } = 0.75;
        public double TopMarginInch { get; set; } = 0.75;
        public double LeftMarginInch { get; set; } = 0.7;
        public double RightMarginInch { get; set; } = 0.7;
        public int PrintCopies { get; set; } = 1;
    }

    public class Worksheet
    {
        internal readonly List<string> rows;
        internal Worksheet(string name, List<string> rows) { Name = name; this.rows = rows; }
        public string Name { get; }
        public PageSetup PageSetup { get; } = new PageSetup();
        public Drawing.ShapeCollection Shapes { get; } = new Drawing.ShapeCollection();

        /// <summary>The sheet's rows laid out on Letter pages turned and with margins as its page setup says.</summary>
        internal List<Page> Pages()
        {
            double w = 612, h = 792;
            if (PageSetup.Orientation == PageOrientationType.Landscape) { w = 792; h = 612; }
            var lines = new List<string>(Shapes.items.Select(s => s.Text));
            lines.AddRange(rows);
            return Layout.Flow(lines, w, h, PageSetup.LeftMarginInch * 72, PageSetup.TopMarginInch * 72, PageSetup.RightMarginInch * 72, PageSetup.BottomMarginInch * 72, 9);
        }
    }

    public class WorksheetCollection
    {
        internal readonly List<Worksheet> items = new List<Worksheet>();
        public int Count { get { return items.Count; } }
        public Worksheet this[int index] { get { return items[index]; } }

        public int Add(SheetType type)
        {
            // The sheet type is ignored, so asking for a Chart sheet gives a plain worksheet in
            // this stub, unlike Aspose.Cells, which adds a chart sheet.
            items.Add(new Worksheet("Sheet" + (items.Count + 1), new List<string>()));
            return items.Count - 1;
        }
    }

    public class Workbook
    {
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        public Workbook(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            if (TextOf.IsZip(b))
            {
                using (var zip = new ZipArchive(new MemoryStream(b), ZipArchiveMode.Read))
                {
                    readXlsx(zip);
                }
            }
            else if (!TextOf.IsOle(b) && Path.GetExtension(file).ToLower() != ".xls")
            {
                // Comma separated rows, one row a line.
                Worksheets.items.Add(new Worksheet(Path.GetFileNameWithoutExtension(file), TextOf.Lines(TextOf.Decode(b)).Select(l => l.Replace(",", "\t")).ToList()));
            }
            if (Worksheets.Count == 0)
            {
                Worksheets.items.Add(new Worksheet("Sheet1", Layout.NamingPage(file).SelectMany(p => p.Texts).Select(t => t.Text).ToList()));
            }
        }

        private void readXlsx(ZipArchive zip)
        {
            XNamespace m = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            XNamespace pr = "http://schemas.openxmlformats.org/package/2006/relationships";
            var wb = zip.GetEntry("xl/workbook.xml");
            if (wb == null) return;
            var shared = new List<string>();
            var ss = zip.GetEntry("xl/sharedStrings.xml");
            if (ss != null) shared = XDocument.Load(ss.Open()).Root.Elements(m + "si").Select(si => string.Concat(si.Descendants(m + "t").Select(t => t.Value))).ToList();
            var rels = new Dictionary<string, string>();
            var re = zip.GetEntry("xl/_rels/workbook.xml.rels");
            if (re != null) foreach (var x in XDocument.Load(re.Open()).Root.Elements(pr + "Relationship")) rels[(string)x.Attribute("Id")] = (string)x.Attribute("Target");
            foreach (var sheet in XDocument.Load(wb.Open()).Descendants(m + "sheet"))
            {
                string target;
                if (!rels.TryGetValue((string)sheet.Attribute(r + "id") ?? "", out target)) continue;
                var entry = zip.GetEntry("xl/" + target.TrimStart('/').Replace("xl/", ""));
                var rows = new List<string>();
                if (entry != null)
                {
                    foreach (var row in XDocument.Load(entry.Open()).Descendants(m + "row"))
                    {
                        rows.Add(string.Join("\t", row.Elements(m + "c").Select(c =>
                        {
                            string t = (string)c.Attribute("t");
                            string v = (string)c.Element(m + "v") ?? "";
                            int i;
                            if (t == "s" && int.TryParse(v, out i) && i < shared.Count) return shared[i];
                            if (t == "inlineStr") return string.Concat(c.Descendants(m + "t").Select(x => x.Value));
                            return v;
                        })));
                    }
                }
                Worksheets.items.Add(new Worksheet((string)sheet.Attribute("name"), rows));
            }
        }

        internal List<Page> Pages() { return Worksheets.items.SelectMany(w => w.Pages()).ToList(); }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            // Only PDF is written in this stub; Aspose.Cells also saves Xlsx and Csv.
            if (saveFormat != SaveFormat.Pdf) throw new NotSupportedException("The stand-in writes workbooks as PDF only.");
            PdfOut.Write(Pages(), fileName);
        }

        public void Save(string fileName)
        {
            // Any extension but .pdf is taken as Xlsx and then rejected, whereas Aspose.Cells also
            // picks Csv and other formats from the extension.
            Save(fileName, Path.GetExtension(fileName).ToLower() == ".pdf" ? SaveFormat.Pdf : SaveFormat.Xlsx);
        }
    }
}

namespace Aspose.Cells.Drawing
{
    public enum MsoPresetTextEffect { TextEffect1, TextEffect2 }

    public class MsoFillFormat
    {
        public System.Drawing.Color ForeColor { get; set; }
        public double Transparency { get; set; }
    }

    public class MsoLineFormat
    {
        public bool IsVisible { get; set; } = true;
    }

    public class Shape
    {
        internal string Text;
        public MsoFillFormat FillFormat { get; } = new MsoFillFormat();
        public MsoLineFormat LineFormat { get; } = new MsoLineFormat();
    }

    public class ShapeCollection
    {
        internal readonly List<Shape> items = new List<Shape>();

        /// <summary>Adds a text shape; its text is laid out above the sheet's rows.</summary>
        public Shape AddTextEffect(MsoPresetTextEffect effect, string text, string fontName, int size, bool fontBold, bool fontItalic, int upperLeftRow, int top, int upperLeftColumn, int left, int height, int width)
        {
            // Only the text is kept; the effect, font, size and position arguments are ignored,
            // whereas Aspose.Cells places and styles the shape from them.
            var s = new Shape { Text = text };
            items.Add(s);
            return s;
        }
    }
}

namespace Aspose.Cells.Rendering
{
    public class ImageOrPrintOptions
    {
        public bool PrintWithStatusDialog { get; set; } = true;
        public QueryPageSettingsEventHandler CustomQueryPageSettingsEventHandler { get; set; }
    }

    public class WorkbookRender
    {
        private readonly Workbook wb;
        private readonly ImageOrPrintOptions opts;
        public WorkbookRender(Workbook workbook, ImageOrPrintOptions options) { wb = workbook; opts = options; }

        public int PageCount { get { return wb.Pages().Count; } }

        public void ToPrinter(string printerName, string jobName)
        {
            Render.Print(wb.Pages(), new PrinterSettings { PrinterName = printerName }, null, jobName, true, true, true, opts?.CustomQueryPageSettingsEventHandler);
        }

        public void ToPrinter(PrinterSettings printerSettings)
        {
            Render.Print(wb.Pages(), printerSettings, printerSettings.DefaultPageSettings, null, true, true, true, opts?.CustomQueryPageSettingsEventHandler);
        }
    }

    public class SheetRender
    {
        private readonly Worksheet ws;
        private readonly ImageOrPrintOptions opts;
        public SheetRender(Worksheet worksheet, ImageOrPrintOptions options) { ws = worksheet; opts = options; }

        public int PageCount { get { return ws.Pages().Count; } }

        public void ToPrinter(string printerName, string jobName)
        {
            var ps = new PrinterSettings { PrinterName = printerName, Copies = (short)Math.Max(1, ws.PageSetup.PrintCopies) };
            ps.DefaultPageSettings.Landscape = ws.PageSetup.Orientation == PageOrientationType.Landscape;
            ps.DefaultPageSettings.Color = !ws.PageSetup.BlackAndWhite;
            Render.Print(ws.Pages(), ps, ps.DefaultPageSettings, jobName, true, true, true, opts?.CustomQueryPageSettingsEventHandler);
        }
    }
}
