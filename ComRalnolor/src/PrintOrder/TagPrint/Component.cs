/*
 * Base class for drawing one label element. A caller sets the offset, the source and target DPI,
 * the private fonts, the widget, the style and the Graphics, then calls Paint. X, Y, Width and
 * Height convert the style's integer box from source to target DPI through P2p on every read. X
 * and Y also add the offset, so subclasses draw in target units. Style must be set before any of
 * these is read, or a NullReferenceException follows.
 */
using System;
using System.Drawing;
using System.Drawing.Text;


namespace Com.Ralnolor.PrintOrder.TagPrint {
    /**
     * <summary>
     * 绘制控件的基类
     * </summary>
     * <date>2019-03-31</date>
     */
    public abstract class Component {
        /* 控件的偏移量 */
        private PointF offset;
        /// <summary>
        /// X scales horizontal values and Y vertical ones. srcDPI and newDPI are passed to P2p as
        /// its source and target arguments.
        /// </summary>
        private PointF srcDPI;
        private PointF newDPI;
        protected PrivateFontCollection fontCollection;
        /* 控件 */
        protected Widget widget;
        /* 区域的样式 */
        protected Style style;
        /* 绘制用的笔工具 */
        protected Graphics graphics;
        public abstract void Paint();
        public PointF Offset { get { return this.offset; } set { this.offset = value; } }
        public PointF SrcDPI { get { return this.srcDPI; } set { this.srcDPI = value; } }
        public PointF NewDPI { get { return this.newDPI; } set { this.newDPI = value; } }

        /// <summary>
        /// Searches by exact, case-sensitive family name. Returns null when the collection has no
        /// families or none match. fontName must not be null, because Equals is called on it.
        /// </summary>
        public FontFamily GetFontFamily(string fontName) {
            if(this.fontCollection.Families == null || this.fontCollection.Families.Length == 0) return null;
            foreach(FontFamily font in this.fontCollection.Families) {
                if(fontName.Equals(font.Name)) {
                    return font;
                }
            }
            return null;
        }
        public PrivateFontCollection FontCollection { get { return this.fontCollection; } set { this.fontCollection = value; } }
        public Widget Widget { get { return this.widget; } set { this.widget = value; } }
        public Style Style { get { return this.style; } set { this.style = value; } }
        public Graphics Graphics { get { return this.graphics; } set { this.graphics = value; } }
        /* 获取控件的宽 */
        public float Width { 
            get { return Com.Ralnolor.Common.Util.P2p(this.style.width, this.srcDPI.X, this.newDPI.X); }
        }
        public float Height {
            get { return Com.Ralnolor.Common.Util.P2p(this.style.height, this.srcDPI.Y, this.newDPI.Y); }
        }
        public float X {
            // The offset is added after conversion, so it is already in target units and shifts
            // every widget it is copied to.
            get { return this.offset.X + Com.Ralnolor.Common.Util.P2p(this.style.x, this.srcDPI.X, this.newDPI.X); }
        }
        public float Y {
            get { return this.offset.Y + Com.Ralnolor.Common.Util.P2p(this.style.y, this.srcDPI.Y, this.newDPI.Y); }
        }
    }
}
