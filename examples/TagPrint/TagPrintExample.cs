// Example: paints every tag of a print message into a PNG, as a label printer would get it.
// Usage: mono TagPrint.exe MESSAGE.json [OUTDIR] [FONT.ttf]
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using Com.Ralnolor.Common;
using Com.Ralnolor.PrintOrder.TagPrint;
using Newtonsoft.Json.Linq;

namespace Com.Ralnolor.Examples
{
    /// <summary>
    /// Writes each tag of the message to its own PNG, tag1.png, tag2.png and so on. Every image has
    /// the same size, taken from the paper area.
    /// </summary>
    public class TagPrintExample
    {
        /* 设计用的 dpi 和 打印机的 dpi */
        private static readonly PointF SRC_DPI = new PointF(96, 96);
        /// <summary>
        /// Style coordinates are in design pixels at SRC_DPI. Painting scales them by NEW_DPI /
        /// SRC_DPI, here 203/96.
        /// </summary>
        private static readonly PointF NEW_DPI = new PointF(203, 203);

        public static void Main(string[] args)
        {
            string outDir = args.Length > 1 ? args[1] : ".";
            PrivateFontCollection fonts = new PrivateFontCollection();
            // The first argument is the message file. Without a second argument, output goes to
            // the current directory. The font file is given to every TagComponent through this
            // collection.
            fonts.AddFontFile(args.Length > 2 ? args[2] : "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");

            PrintMsg printMsg = TagPrintUtil.Str2PrintMsg(JToken.Parse(File.ReadAllText(args[0])));
            // Runs the same two steps as the tests do before any painting; only after them does
            // each widget hold its resolved style.
            TagPrintUtil.ProcessPrintMsg(printMsg);
            // The paper area is converted from design dpi to printer dpi once, so every bitmap
            // gets the same size.
            int width = (int)printMsg.paper.areaWidth.P2p(SRC_DPI.X, NEW_DPI.X);
            int height = (int)printMsg.paper.areaHeight.P2p(SRC_DPI.Y, NEW_DPI.Y);
            for (int i = 0; i < printMsg.tags.Count; i++)
            {
                using (Bitmap bitmap = new Bitmap(width, height))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // A new Bitmap starts out transparent, so it is cleared to white like blank
                    // label stock.
                    graphics.Clear(Color.White);
                    new TagComponent
                    {
                        // The offset is added after scaling, in printer pixels; zero puts the tag
                        // at the bitmap's origin.
                        Offset = new PointF(0, 0),
                        SrcDPI = SRC_DPI,
                        NewDPI = NEW_DPI,
                        FontCollection = fonts,
                        Tag = printMsg.tags[i],
                        Graphics = graphics
                    }.Paint();
                    // Numbering starts at 1, so tags[0] is written as tag1.png.
                    string file = Path.Combine(outDir, string.Format("tag{0}.png", i + 1));
                    bitmap.Save(file, ImageFormat.Png);
                    Console.WriteLine("{0} {1}x{2}", file, width, height);
                }
            }
        }
    }
}
