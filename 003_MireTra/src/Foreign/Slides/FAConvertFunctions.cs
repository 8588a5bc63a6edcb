using System;
using System.Linq;
using Aspose.Slides;
using Aspose.Slides.Export;

namespace MireTra.Foreign.Slides
{
    /// <summary>
    /// Class containing the conversion functions for Presentations to other extentions
    /// Uses Aspose wherever possible
    /// </summary>
    public static class FAConvertFunctions
    {
        /// <summary>
        /// Function to convert a Presentation to a PDF if may with xlsm, with the extention
        /// replacing accordingly, if a new extention is required use <see cref="Util.getUniqueName"/>
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="sPDFPath"></param>
        /// <returns></returns>
        public static String toPDF(String sPath, String sPDFPath = "")
        {
            FAAsposeLicence.setLicence();
            // The presentation object is not disposed after saving.
            Aspose.Slides.Presentation pPresentation = new Aspose.Slides.Presentation(sPath);
            String sPDFPathTemp = sPDFPath;
            // A supplied path is used as is, so an existing file there is overwritten.
            if (sPDFPath == "") sPDFPathTemp = Util.getUniqueName(sPath, ".pdf");
            pPresentation.Save(sPDFPathTemp, Aspose.Slides.Export.SaveFormat.Pdf);
            return sPDFPathTemp;
        }

        /// <summary>
        /// Adds a Watermark to the slides document
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="wmT"></param>
        public static void wm(String sPath, String wmT) {
            FAAsposeLicence.setLicence();
            Presentation presentation = new Presentation(sPath);

            // Check if no slide in presentation
            if (presentation.Slides.Count == 0)
            {
                // Add empty slides from all layouts presents in parent presentation object's layoutslides collection
                for (int i = 0; i < presentation.LayoutSlides.Count; i++)
                {
                    // Layout slides are inserted at position 0, so they end up in reverse order.
                    presentation.Slides.InsertEmptySlide(0, presentation.LayoutSlides[i]);
                }
            }
            //Get the slide dimensions
            float iCX = presentation.SlideSize.Size.Width;
            float iCY = presentation.SlideSize.Size.Height;

            // Iterate all slides in the collection
            for (int i = 0; i < presentation.Slides.Count; i++)
            {
                // Get the reference of slide
                ISlide iSlide = presentation.Slides[i];

                // Add AutoShape of rectangle type. You can add your own shape size to overlay it on entire slide
                IAutoShape iShape = iSlide.Shapes.AddAutoShape(ShapeType.Rectangle, 0, 0, iCX, iCY);

                // Add textframe to autoshape and set its text
                iShape.AddTextFrame(wmT);

                // Set autoshape fill type to solid
                iShape.TextFrame.Paragraphs[0].Portions[0].PortionFormat.FillFormat.FillType = Aspose.Slides.FillType.Solid;

                // Set autoshape's fill color
                iShape.TextFrame.Paragraphs[0].Portions[0].PortionFormat.FillFormat.SolidFillColor.Color = System.Drawing.Color.Gray;

                // Set autoshape's line color 
                iShape.ShapeStyle.LineColor.Color = System.Drawing.Color.Gray;

                // No fill keeps the slide content visible beneath the rectangle.
                iShape.FillFormat.FillType = Aspose.Slides.FillType.NoFill;
            }
            // Any extension other than pptx is saved in the older ppt format.
            if (sPath.ToLower().EndsWith("pptx"))
                presentation.Save(sPath, SaveFormat.Pptx);
            else
                presentation.Save(sPath, SaveFormat.Ppt);
        }
    }
}
