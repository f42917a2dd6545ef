/*
 * Draws an image widget inside its box on the shared graphics surface. Paint loads the picture
 * from an inline data: URL or by downloading an http(s) URL. It then clips to the box and places
 * the image by the style's align value: 1 stretches, 2 centers at original size, and anything else
 * fits while keeping the aspect ratio. A blank URL, an unknown scheme or a failed download logs a
 * warning and draws nothing.
 */
using System;
using Common.Logging;
using Com.Ralnolor.Common;
using System.Drawing;

namespace Com.Ralnolor.PrintOrder.TagPrint
{
    public class ImageComponent : Component
    {
        private static readonly ILog LOG = LogManager.GetLogger("ic");

        private static readonly string PROTOCOL_PREFIX_HTTPS = "https://";
        private static readonly string PROTOCOL_PREFIX_HTTP = "http://";
        private static readonly string PROTOCOL_PREFIX_DATA = "data:";

        #region 重写

        public override void Paint()
        {
            ImageStyle style = this.style as ImageStyle;
            ImageWidget widget = this.widget as ImageWidget;
            Image image = null;
            // GDI+ reads the image from its stream while drawing, so the stream stays open until
            // the image is drawn.
            System.IO.MemoryStream ms = null;
            // A blank URL draws nothing; the code is logged to identify the widget.
            if (widget.url.isBlank())
            {
                LOG.WarnFormat("图片数据为空: {0}", widget.code);
                return;
            }
            else if (widget.url.StartsWith(PROTOCOL_PREFIX_DATA))
            {
                LOG.InfoFormat("load image data: [{0}]", PROTOCOL_PREFIX_DATA);
                // Inline data: the whole URL string is converted by Str2byte and decoded by GDI+
                // from memory.
                ms = new System.IO.MemoryStream(widget.url.Str2byte());
                image = Image.FromStream(ms);
            }
            else if (widget.url.StartsWith(PROTOCOL_PREFIX_HTTPS) || widget.url.StartsWith(PROTOCOL_PREFIX_HTTP))
            {
                LOG.InfoFormat("load image data: [{0} {1}]", PROTOCOL_PREFIX_HTTP, PROTOCOL_PREFIX_HTTPS);
                try
                {
                    // Download errors are caught and logged, so they do not propagate out of
                    // Paint.
                    ms = new System.IO.MemoryStream(widget.url.httpGetByteArray(null));
                    image = Image.FromStream(ms);
                }
                catch (Exception e)
                {
                    LOG.ErrorFormat("url 加载失败 [{0}]", widget.url);
                    LOG.Error(e.Message, e);
                    image = null;
                }
            }
            // Also reached for a URL matching none of the three prefixes, since image stays null
            // then.
            if (image == null)
            {
                LOG.WarnFormat("图片加载失败: {0}", widget.url.Prefix());
                return;
            }
            // Earlier clipping is cleared before DrawBorder runs, then the clip is set to the box
            // so anything drawn beyond it is cut off.
            graphics.ResetClip();
            RectangleF rect = new RectangleF(X, Y, Width, Height);
            DrawBorder(rect);
            graphics.SetClip(rect);

            // 从 (0,0) 开始拉取整个图片
            RectangleF srcRect = new RectangleF(0, 0, image.Width, image.Height);
            // image_rect 指定原始坐标大小
            // A style of another type has no align and keeps the aspect ratio.
            if (style != null && style.align == 1)
            {
                // 拉伸, 不保宽高比
                RectangleF destRect = new RectangleF(X, Y, Width, Height);
                graphics.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
            }
            else if (style != null && style.align == 2)
            {
                // 中心, 原始尺寸, 超出 box 的部分被裁掉
                RectangleF destRect = new RectangleF(X + (Width - image.Width) / 2, Y + (Height - image.Height) / 2, image.Width, image.Height);
                // Offsets go negative when the image exceeds the box: a 300-wide image in a
                // 100-wide box starts 100 left of X.
                graphics.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
            }
            else
            {
                // 保持宽高比, 整体置左右居中(上下居中)
                float widthRatio = (image.Width) / Width;
                float heightRatio = (image.Height) / Height;
                RectangleF destRect;
                // Ratios are image size over box size, and the larger one marks the limiting side,
                // here height; if even that ratio is below 1, the whole image fits and is centered
                // unscaled.
                if (widthRatio < heightRatio)
                {
                    if (heightRatio < 1)
                    {
                        float offsetX = (Width - image.Width) / 2;
                        float offsetY = (Height - image.Height) / 2;
                        destRect = new RectangleF(X + offsetX, Y + offsetY, image.Width, image.Height);
                    }
                    else
                    {
                        // E.g. a 100x200 image in a 100x100 box: ratios 1 and 2, scale 0.5, drawn
                        // 50x100 at X+25, Y.
                        float heightScale = Height / image.Height;
                        float scaleWidth = image.Width * heightScale;
                        float offsetX = (Width - scaleWidth) / 2;
                        destRect = new RectangleF(X + offsetX, Y, scaleWidth, Height);
                    }
                }
                else
                {
                    // Width limits here, including equal ratios; e.g. a 50x40 image in a 100x100
                    // box (ratios 0.5, 0.4) is drawn unscaled at X+25, Y+30.
                    if (widthRatio < 1)
                    {
                        float offsetX = (Width - image.Width) / 2;
                        float offsetY = (Height - image.Height) / 2;
                        destRect = new RectangleF(X + offsetX, Y + offsetY, image.Width, image.Height);
                    }
                    else
                    {
                        // E.g. a 200x100 image in a 100x100 box: scale 0.5, drawn 100x50 at X,
                        // Y+25.
                        float widthScale = Width / image.Width;
                        float scaleHeight = image.Height * widthScale;
                        float offsetY = (Height - scaleHeight) / 2;
                        destRect = new RectangleF(X, Y + offsetY, Width, scaleHeight);
                    }
                }
                graphics.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
            }
            image.Dispose();
            // ms is non-null here because image is only set after a stream was created.
            ms.Dispose();
        }

        /// <summary>
        /// Has an empty body, so no border is drawn.
        /// </summary>
        public void DrawBorder(RectangleF rect)
        {
        }

        #endregion 
    }
}
