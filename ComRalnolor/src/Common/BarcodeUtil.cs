/*
 * Renders text as a barcode image in one of two ways. The four-argument CreateBarcode draws an
 * EAN-13 bar code with BarcodeLib. The three-argument one encodes a QR code with ZXing, crops the
 * matrix to its dark area and paints it pixel by pixel into a 32-bit bitmap.
 */
using BarcodeLib;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ZXing;
using ZXing.Common;

namespace Com.Ralnolor.Common {
    public abstract class BarcodeUtil {
        /// <summary>
        /// Logs and returns null when encoding throws, for example on content that is not a valid
        /// EAN-13 number, so callers must check for null.
        /// </summary>
        public static Image CreateBarcode(String content, Font font, Int32 width, Int32 height) {
            try {
                using (var b = new Barcode() {
                    IncludeLabel = false,
                    Alignment = AlignmentPositions.CENTER,
                    Width = width,
                    Height = height,
                    RotateFlipType = RotateFlipType.RotateNoneFlipNone,
                    BackColor = Color.White,
                    ForeColor = Color.Black,
                    ImageFormat = ImageFormat.Bmp,
                    LabelFont = font
                }) {
                    return b.Encode(TYPE.EAN13, content);
                }
            } catch (Exception e) {
                LOG.Error(e.Message, e);
                return null;
            }
        }

        /// <summary>
        /// Unlike the EAN-13 overload, this one lets any encoding exception propagate. Because of
        /// the crop, the image can be smaller than width by height.
        /// </summary>
        public static Image CreateBarcode(String content, Int32 width, Int32 height) {
            //生成条形码图片  
            BitMatrix bitMatrix = new MultiFormatWriter().encode(content,
                BarcodeFormat.QR_CODE, width, height);
            return ToBitmap(CopyBitMatrix(bitMatrix));
        }

        private static BitMatrix CopyBitMatrix(BitMatrix bitMatrix) {
            // The array holds left, top, width and height of the dark modules. For example, {10,
            // 10, 180, 180} in a 200 by 200 matrix yields a 180 by 180 copy whose (0,0) is the
            // source's (10,10), so the white margin is dropped.
            int[] rec = bitMatrix.getEnclosingRectangle();
            int resWidth = rec[2];
            int resHeight = rec[3];

            BitMatrix resMatrix = new BitMatrix(resWidth, resHeight);
            for (int i = 0; i < resWidth; i++) {
                for (int j = 0; j < resHeight; j++) {
                    if (bitMatrix[i + rec[0], j + rec[1]]) {
                        resMatrix[i, j] = true;
                    }
                }
            }

            return resMatrix;
        }

        /// <summary>
        /// Maps each set module to one black pixel and each clear module to white, so the bitmap
        /// has the matrix's size with no scaling.
        /// </summary>
        private static Bitmap ToBitmap(BitMatrix matrix) {
            int width = matrix.Width;
            int height = matrix.Height;
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            for (int x = 0; x < width; x++) {
                for (int y = 0; y < height; y++) {
                    bitmap.SetPixel(x, y,
                        matrix[x, y] ? Color.Black : Color.White);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// global:: is needed because, inside Com.Ralnolor.Common, the name Common would resolve to
        /// that namespace rather than to the Common.Logging library.
        /// </summary>
        private static readonly global::Common.Logging.ILog LOG = global::Common.Logging.LogManager.GetLogger("barcode-util");
    }
}
