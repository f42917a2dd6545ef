// Stand-in for the BarcodeLib package, which no registry here serves: only the members that
// Common/BarcodeUtil.cs calls. The EAN-13 encoding and drawing are handed on to ZXing.Net.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace BarcodeLib {
    public enum TYPE { EAN13 }

    public enum AlignmentPositions { CENTER, LEFT, RIGHT }

    public class Barcode : IDisposable {
        public bool IncludeLabel { get; set; }
        public AlignmentPositions Alignment { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public RotateFlipType RotateFlipType { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public ImageFormat ImageFormat { get; set; }
        public Font LabelFont { get; set; }

        /// <summary>
        /// Draws content as an EAN-13 code of Width by Height. Content that is not 12 digits, or
        /// 13 digits with the right check digit, throws ArgumentException.
        /// </summary>
        public Image Encode(TYPE type, string content) {
            BitmapRenderer renderer = new BitmapRenderer { Foreground = ForeColor, Background = BackColor };
            if(LabelFont != null) {
                renderer.TextFont = LabelFont;
            }
            BarcodeWriter writer = new BarcodeWriter {
                Format = BarcodeFormat.EAN_13,
                Options = new EncodingOptions { Width = Width, Height = Height, PureBarcode = !IncludeLabel },
                Renderer = renderer
            };
            Bitmap image = writer.Write(content);
            image.RotateFlip(RotateFlipType);
            return image;
        }

        public void Dispose() {
        }
    }
}
