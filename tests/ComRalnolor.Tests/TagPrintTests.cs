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
    { 'code': 'w2', 'widgetType': 'ImageWidget', 'styleName': 'i', 'url': 'data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAJElEQVR42mP4sEABjhQSDsARLnGGQaiBGEXI4oNRw2g8DAoNAPzBeBB11OHmAAAAAElFTkSuQmCC' },
    { 'code': 'w3', 'widgetType': 'BarcodeWidget', 'styleName': 'e', 'barcode': '1', 'text': '690123456789' },
    { 'code': 'w4', 'widgetType': 'BarcodeWidget', 'styleName': 'q', 'barcode': '2', 'text': 'hello' },
    { 'code': 'w5', 'widgetType': 'LineWidget', 'styleName': 'z' }
  ] } ]
}";

        private static PrintMsg Parse()
        {
            PrintMsg printMsg = TagPrintUtil.Str2PrintMsg(JToken.Parse(Message));
            TagPrintUtil.ProcessPrintMsg(printMsg);
            return printMsg;
        }

        [Fact]
        public void StylesAreResolvedByCodeAndUnknownTypesAreDropped()
        {
            PrintMsg printMsg = Parse();
            Assert.Equal(new[] { "TextStyle", "ImageStyle", "DefaultStyle", "DefaultStyle", "ImageStyle" }, printMsg.styles.Select(s => s.styleType));
            List<Widget> widgets = printMsg.tags[0].widgets;
            Assert.Equal(new[] { "w1", "w2", "w3", "w4" }, widgets.Select(w => w.code));
            // The first style of a code wins.
            Assert.Same(printMsg.styles[0], widgets[0].style);
            Assert.Same(printMsg.styles[3], widgets[3].style);
            Assert.Null(printMsg.paper);
            Assert.Equal("", printMsg.printName);
        }

        [Fact]
        public void EachWidgetIsDrawnInsideItsBoxAndNothingOutside()
        {
            PrintMsg printMsg = Parse();
            PrivateFontCollection fonts = new PrivateFontCollection();
            fonts.AddFontFile("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
            using (Bitmap bitmap = new Bitmap(400, 200))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                PointF srcDpi = new PointF(96, 96), newDpi = new PointF(192, 192);
                new TagComponent { SrcDPI = srcDpi, NewDPI = newDpi, FontCollection = fonts, Tag = printMsg.tags[0], Graphics = graphics }.Paint();
                List<Rectangle> boxes = printMsg.tags[0].widgets.Select(w => Rectangle.Round(new RectangleF(w.style.x * 2, w.style.y * 2, w.style.width * 2, w.style.height * 2))).ToList();
                int[] inked = new int[boxes.Count];
                for (int x = 0; x < bitmap.Width; x++)
                {
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        if (bitmap.GetPixel(x, y).ToArgb() == Color.White.ToArgb()) continue;
                        int box = boxes.FindIndex(b => b.Contains(x, y));
                        Assert.True(box >= 0, string.Format("ink outside every box at {0},{1}", x, y));
                        inked[box]++;
                    }
                }
                Assert.All(inked, count => Assert.True(count > 0));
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
            Assert.Equal(new RectangleF(25, 67, 192, 144), new RectangleF(component.X, component.Y, component.Width, component.Height));
        }
    }
}
