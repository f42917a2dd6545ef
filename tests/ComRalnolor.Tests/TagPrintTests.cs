using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using Com.Ralnolor.PrintOrder.TagPrint;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Com.Ralnolor.Tests
{
    /// <summary>
    /// A print message turned into a drawn label, as TagPrintUtil and TagComponent join it.
    /// </summary>
    public class TagPrintTests
    {
        /// <summary>
        /// Two styles share code t, and the TextStyle comes first, so it is the one used. The
        /// LineStyle and the LineWidget are types that get dropped while parsing.
        /// </summary>
        private const string Message = @"{
  'styles': [
    { 'code': 't', 'styleType': 'TextStyle', 'x': 4, 'y': 4, 'width': 90, 'height': 20, 'fontSize': 12, 'textAlign': 5 },
    { 'code': 'i', 'styleType': 'ImageStyle', 'x': 100, 'y': 4, 'width': 20, 'height': 20 },
    { 'code': 'e', 'styleType': 'DefaultStyle', 'x': 4, 'y': 40, 'width': 100, 'height': 50 },
    { 'code': 'q', 'styleType': 'DefaultStyle', 'x': 130, 'y': 30, 'width': 60, 'height': 60 },
    { 'code': 't', 'styleType': 'ImageStyle' },
    { 'code': 'z', 'styleType': 'LineStyle' }
  ],
  'tags': [ { 'widgets': [
    { 'code': 'w1', 'widgetType': 'TextWidget', 'styleName': 't', 'text': 'Tag 1' },
    { 'code': 'w2', 'widgetType': 'ImageWidget', 'styleName': 'i', 'url': '" + DataImage + @"' },
    { 'code': 'w3', 'widgetType': 'BarcodeWidget', 'styleName': 'e', 'barcode': '1', 'text': '690123456789' },
    { 'code': 'w4', 'widgetType': 'BarcodeWidget', 'styleName': 'q', 'barcode': '2', 'text': 'hello' },
    { 'code': 'w5', 'widgetType': 'LineWidget', 'styleName': 'z' }
  ] } ]
}";

        /// <summary>
        /// The image tests treat this data URL as a 16x16 PNG.
        /// </summary>
        private const string DataImage = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAJElEQVR42mP4sEABjhQSDsARLnGGQaiBGEXI4oNRw2g8DAoNAPzBeBB11OHmAAAAAElFTkSuQmCC";

        /// <summary>
        /// Runs the same two steps as the example program, so the tests see the message exactly as
        /// it would be printed.
        /// </summary>
        private static PrintMsg Parse(string message = Message)
        {
            PrintMsg printMsg = TagPrintUtil.Str2PrintMsg(JToken.Parse(message));
            TagPrintUtil.ProcessPrintMsg(printMsg);
            return printMsg;
        }

        /// <summary>
        /// The first tag painted at twice the design DPI on a white 400x200 bitmap.
        /// </summary>
        private static Bitmap Paint(PrintMsg printMsg)
        {
            PrivateFontCollection fonts = new PrivateFontCollection();
            fonts.AddFontFile("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
            // At twice the design DPI, 400x200 fits design coordinates up to 200x100, which covers
            // every box used in this class.
            Bitmap bitmap = new Bitmap(400, 200);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                // Doubling the DPI gives the factor 2 that InkPerBox applies to every style.
                PointF srcDpi = new PointF(96, 96), newDpi = new PointF(192, 192);
                // Only tags[0] is painted.
                new TagComponent { SrcDPI = srcDpi, NewDPI = newDpi, FontCollection = fonts, Tag = printMsg.tags[0], Graphics = graphics }.Paint();
            }
            return bitmap;
        }

        /// <summary>
        /// How many pixels that are not white each box holds; ink outside every box fails.
        /// </summary>
        private static int[] InkPerBox(Bitmap bitmap, IEnumerable<Widget> widgets)
        {
            // Design coordinates times 2, the same factor as newDpi / srcDpi in Paint.
            List<Rectangle> boxes = widgets.Select(w => Rectangle.Round(new RectangleF(w.style.x * 2, w.style.y * 2, w.style.width * 2, w.style.height * 2))).ToList();
            int[] inked = new int[boxes.Count];
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    // Anti-aliased edges count as ink too, so any pixel that is not white must lie
                    // inside a box.
                    if (bitmap.GetPixel(x, y).ToArgb() == Color.White.ToArgb()) continue;
                    // A pixel inside overlapping boxes would count for the first one only; no
                    // boxes in these messages overlap.
                    int box = boxes.FindIndex(b => b.Contains(x, y));
                    Assert.True(box >= 0, string.Format("ink outside every box at {0},{1}", x, y));
                    inked[box]++;
                }
            }
            return inked;
        }

        [Fact]
        public void StylesAreResolvedByCodeAndUnknownTypesAreDropped()
        {
            PrintMsg printMsg = Parse();
            // The LineStyle is dropped, but both styles with code t stay in the list.
            Assert.Equal(new[] { "TextStyle", "ImageStyle", "DefaultStyle", "DefaultStyle", "ImageStyle" }, printMsg.styles.Select(s => s.styleType));
            List<Widget> widgets = printMsg.tags[0].widgets;
            // The LineWidget is dropped along with its style type.
            Assert.Equal(new[] { "w1", "w2", "w3", "w4" }, widgets.Select(w => w.code));
            // The first style of a code wins.
            Assert.Same(printMsg.styles[0], widgets[0].style);
            // styles[3] is the style with code q.
            Assert.Same(printMsg.styles[3], widgets[3].style);
            // A missing paper stays null, and a missing printName becomes an empty string.
            Assert.Null(printMsg.paper);
            Assert.Equal("", printMsg.printName);
        }

        [Fact]
        public void EachWidgetIsDrawnInsideItsBoxAndNothingOutside()
        {
            PrintMsg printMsg = Parse();
            using (Bitmap bitmap = Paint(printMsg))
            {
                // Each widget, the text, the image and both barcode types, must leave some ink in
                // its own box.
                Assert.All(InkPerBox(bitmap, printMsg.tags[0].widgets), count => Assert.True(count > 0));
            }
        }

        [Fact]
        public void AWidgetWithNoStyleOrACodeThatCannotBeMadeIsSkippedAndTheNextOnesDrawn()
        {
            // w1 names a style that does not exist, and w2 asks for barcode type 1 with text that
            // cannot be made into that barcode.
            PrintMsg printMsg = Parse(@"{
  'styles': [
    { 'code': 't', 'styleType': 'TextStyle', 'x': 4, 'y': 4, 'width': 90, 'height': 20, 'fontSize': 12, 'textAlign': 5 },
    { 'code': 'e', 'styleType': 'DefaultStyle', 'x': 4, 'y': 40, 'width': 100, 'height': 50 },
    { 'code': 'd', 'styleType': 'DefaultStyle', 'x': 130, 'y': 30, 'width': 60, 'height': 60 }
  ],
  'tags': [ { 'widgets': [
    { 'code': 'w1', 'widgetType': 'ImageWidget', 'styleName': 'none', 'url': '" + DataImage + @"' },
    { 'code': 'w2', 'widgetType': 'BarcodeWidget', 'styleName': 'e', 'barcode': '1', 'text': '12345' },
    { 'code': 'w3', 'widgetType': 'ImageWidget', 'styleName': 'd', 'url': '" + DataImage + @"' },
    { 'code': 'w4', 'widgetType': 'TextWidget', 'styleName': 't', 'text': 'Tag 1' }
  ] } ]
}");
            using (Bitmap bitmap = Paint(printMsg))
            {
                // w1 has no style and so no box, so only w2 to w4 are measured, and ink anywhere
                // else fails the test.
                int[] inked = InkPerBox(bitmap, printMsg.tags[0].widgets.Skip(1));
                // The barcode that cannot be made draws nothing, yet w3 and w4 after it are still
                // drawn.
                Assert.Equal(0, inked[0]);
                Assert.True(inked[1] > 0 && inked[2] > 0);
            }
        }

        [Fact]
        public void ImageAlignTwoIsCenteredAtItsOwnSize()
        {
            PrintMsg printMsg = Parse(@"{
  'styles': [ { 'code': 'c', 'styleType': 'ImageStyle', 'x': 100, 'y': 4, 'width': 40, 'height': 40, 'align': 2 } ],
  'tags': [ { 'widgets': [ { 'code': 'w1', 'widgetType': 'ImageWidget', 'styleName': 'c', 'url': '" + DataImage + @"' } ] } ]
}");
            using (Bitmap bitmap = Paint(printMsg))
            {
                // The 80x80 box at (200, 8) holds the 16x16 image at (232, 40).
                Assert.Equal(16 * 16, InkPerBox(bitmap, printMsg.tags[0].widgets)[0]);
                // 232 = 200 + (80 - 16) / 2 and 40 = 8 + 32, with the last pixel at 232 + 15 and
                // 40 + 15. Exactly 256 inked pixels means the image is not scaled with the DPI.
                Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(232, 40).ToArgb());
                Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(247, 55).ToArgb());
            }
        }

        [Fact]
        public void ComponentBoxScalesFromSrcDpiToNewDpiAfterTheOffset()
        {
            Component component = new TextComponent
            {
                Style = new Style { x = 10, y = 20, width = 96, height = 48 },
                Offset = new PointF(5, 7),
                SrcDPI = new PointF(96, 96),
                NewDPI = new PointF(192, 288)
            };
            // Position is 10 * 2 + 5 = 25 and 20 * 3 + 7 = 67, so the offset is added after
            // scaling, in new pixels. Size only scales: 96 * 2 = 192 and 48 * 3 = 144.
            Assert.Equal(new RectangleF(25, 67, 192, 144), new RectangleF(component.X, component.Y, component.Width, component.Height));
        }
    }
}
