/*
 * Draws one barcode widget into its box on the shared Graphics. The widget's barcode field picks
 * the generator. "1" makes a linear code with a bold font taken from the first private font
 * family. "2" makes a two-dimensional code. Either image is generated at the box's size and then
 * stretched into the box. Any other barcode value, or a null image, is logged and nothing is
 * drawn.
 */
using System;
using System.Drawing;


namespace Com.Ralnolor.PrintOrder.TagPrint {
    /**
     * <summary>
     * 处理条码控件
     * </summary>
     * <version>1.0</version>
     * <date>2019-04-02</date>
     */
    public class BarcodeComponent : Component {
        private static readonly global::Common.Logging.ILog LOG = global::Common.Logging.LogManager.GetLogger("bc");
		public override void Paint() {
            BarcodeWidget w = widget as BarcodeWidget;
            Image image = null;
            if("1".Equals(w.barcode)) {
                // 6 is a size in source-DPI units, converted to the target horizontal DPI by P2p
                // in the same way as the box sizes.
                float fontSize = Com.Ralnolor.Common.Util.P2p(6f, this.SrcDPI.X, this.NewDPI.X); // 6像素
                Font font = new Font(fontCollection.Families[0], fontSize, FontStyle.Bold, GraphicsUnit.Pixel); 
                image = Com.Ralnolor.Common.BarcodeUtil.CreateBarcode(w.text, font, (int)Width, (int)Height);
                font.Dispose();
            } else if("2".Equals(w.barcode)) { // 二维码
                image = Com.Ralnolor.Common.BarcodeUtil.CreateBarcode(w.text, (int)Width, (int)Height);
            } else {
                LOG.InfoFormat("不支持的区域类型: {0}", w.barcode);
                return;
            }
            // CreateBarcode gives null for content it cannot encode; nothing is drawn then.
            if(image == null) {
                LOG.InfoFormat("条码生成失败: {0}", w.text);
                return;
            }
            LOG.InfoFormat("image size: {0} {1} area size: {2} {3} point: {4} {5}", image.Width, image.Height, this.Width, this.Height, X, Y);
            // The clip is cleared first so the border is not cut by a clip left behind by an
            // earlier widget. It is then set so the image stays inside the box.
            graphics.ResetClip();
            RectangleF fillRect = new RectangleF(X, Y, Width, Height);
            DrawBorder(fillRect);
            graphics.SetClip(fillRect);
            RectangleF srcRect = new RectangleF(0, 0, image.Width, image.Height);
            // srcRect covers the whole image, so the image is scaled to fillRect whatever size
            // CreateBarcode returned. The log line above records both sizes.
            graphics.DrawImage(image, fillRect, srcRect, GraphicsUnit.Pixel);
            image.Dispose();
        }
        public void DrawBorder(RectangleF rect) {

        }
    }
}
