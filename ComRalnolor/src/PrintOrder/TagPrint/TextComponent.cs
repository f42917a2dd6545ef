/*
 * Draws a text widget's string in black inside its box. Paint sizes the font for the target DPI
 * and builds it from a custom family when GetFontFamily finds one, otherwise by name. It then
 * measures the string and offsets it within the clipped box using bit fields of textAlign.
 */
using Common.Logging;
using Com.Ralnolor.Common;

using System.Drawing;

namespace Com.Ralnolor.PrintOrder.TagPrint
{
    public class TextComponent : Component
    {
        private static readonly ILog LOG = LogManager.GetLogger("text-c");

        #region 重写

        public override void Paint()
        {
            TextStyle s = style as TextStyle;
            TextWidget w = widget as TextWidget;

            // Size is converted by P2p from the source to the target DPI on X, then used in
            // pixels.
            float fSize = s.fontSize.P2p(SrcDPI.X, NewDPI.X);

            // A null or empty font name falls back to 宋体.
            string fontname = string.IsNullOrEmpty(s.fontName) ? "宋体" : s.fontName;
            FontFamily fontf = GetFontFamily(fontname);
            Font font = null;
            if (fontf == null)
            {
                font = new Font(fontname, fSize, (FontStyle)s.fontStyle, GraphicsUnit.Pixel);
            }
            else
            {
                LOG.InfoFormat("自定义字体 {0}", fontf.Name);
                font = new Font(fontf, fSize, (FontStyle)s.fontStyle, GraphicsUnit.Pixel);
            }
            LOG.InfoFormat("font size: {0} {1} {2} {3}", font.Size, font.Style, font.Name, font.Unit);

            graphics.ResetClip();
            RectangleF rect = new RectangleF(X, Y, Width, Height);
            DrawBorder(rect);
            graphics.SetClip(rect);
            // The measured size drives alignment; text larger than the box gets negative offsets
            // and is clipped.
            SizeF textSize = graphics.MeasureString(w.text, font);

            // 左右对齐
            float textx = 0; float texty = 0;
            // Bits 0-1 pick horizontal placement (1 left, 2 center, 3 right, 0 left) and bits 2-3
            // vertical (4 top, 8 middle, 12 bottom, 0 top); e.g. textAlign 10 gives 10 & 3 = 2 and
            // 10 & 12 = 8, so 40-wide text in a 100-wide box starts at X+30 and is vertically
            // centered.
            if ((s.textAlign & 0x03) == 1)
            {
                textx = 0;
            }
            else if ((s.textAlign & 0x03) == 2)
            {
                textx = (Width - textSize.Width) / 2;
            }
            else if ((s.textAlign & 0x03) == 3)
            {
                textx = Width - textSize.Width;
            }
            else
            {
                textx = 0; // left point as default
                LOG.InfoFormat("左右居中使用默认值:[0] [{0} {1}]", w.code, s.textAlign);
            }

            // 上下对齐
            if ((s.textAlign & 0x0C) == 4)
            {
                texty = 0;
            }
            else if ((s.textAlign & 0x0C) == 8)
            {
                texty = (Height - textSize.Height) / 2;
            }
            else if ((s.textAlign & 0x0C) == 12)
            {
                texty = Height - textSize.Height;
            }
            else
            {
                texty = 0; // top point as default
                LOG.InfoFormat("上下居中使用默认值:[0] [{0} {1}]", w.code, s.textAlign);
            }
            using (SolidBrush brush = new SolidBrush(Color.Black))
            {
                graphics.DrawString(w.text, font, brush, X + textx, Y + texty);
            }
            // The font is created anew on every Paint, so it is released here.
            font.Dispose();
        }

        public void DrawBorder(RectangleF rect)
        {
        }

        #endregion 
    }
}
