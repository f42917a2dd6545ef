/*
 * Data classes for a print job. A PrintMsg carries the paper, the style list and the tags; each
 * tag lists its widgets, and each widget holds the Style it is drawn with. Each subclass
 * constructor sets widgetType or styleType to its class name, so the kind can be read as a string.
 * The drawing code, however, picks a drawer by runtime type. All fields are public and unchecked.
 */
using System.Collections.Generic;

namespace Com.Ralnolor.PrintOrder.TagPrint {
    /**
     * <summary>
     * 打印纸张
     * </summary>
     * <version>1.0</version>
     * <date>2019-03-31</date>
     */
    public class Paper {
        public string code;
        public string name;
        public string imageUrl;
        public int row;
        public int column;
        public float width;
        public float height;
        public float rowSpace;
        public float columnSpace;
        public float top;
        public float left;
        public float right;
        public float areaWidth;
        public float areaHeight;
    }

    /**
     * <summary>
     * 打印标签的控件
     * </summary>
     * <version>1.0</version>
     * <date>2019-03-31</date>
     */
    public class Widget {
        public string code;
        public string widgetType;
        /// <summary>
        /// Drawing reads style, not styleName. A widget whose style is null is skipped by
        /// TagComponent.
        /// </summary>
        public Style style;
        public string styleName;
    }

    /**
     * <summary>
     * 文本控件
     * </summary>
     * <version>1.0</version>
     * <date>2019-03-31</date>
     */
    public class TextWidget : Widget {
        public string text;
        public TextWidget() {
            this.widgetType = "TextWidget";
        }
    }    

    /**
     * <summary>
     * 控件的样式
     * </summary>
     * <version>1.0</version>
     * <date>2019-03-31</date>
     */
    public class Style {
        public string code;
        public string styleType;
        /// <summary>
        /// The box is in integer source-DPI units. Component converts width, height, x and y to
        /// target units and adds its offset to x and y.
        /// </summary>
        public int width;
        public int height;
        public string alignCode;
        public int pointType;
        public int x;
        public int y;
        public string GetCode() {
            return this.code;
        }
    }

    /**
     * 空的默认样式
     */
    public class DefaultStyle : Style {
        public DefaultStyle() {
            this.styleType = "DefaultStyle";
        }
    }
    /**
     * <summary>
     * 文本控件的样式
     * </summary>
     * <version>1.0</version>
     * <date>2019-03-31</date>
     */
    public class TextStyle : Style {
        // 默认白色
        public int fontColor = 0xffffff;
        public string fontName;
        public float fontSize;
        public int fontStyle;
        public int lineHeight;
        public int textAlign = 10;
        public TextStyle() {
            this.styleType = "TextStyle";
        }
    }   
    /**
     * 图片控件的样式
     */
    public class ImageStyle : Style {
        public int align;
        public ImageStyle() {
            this.styleType = "ImageStyle";
        }
    }
    public class ImageWidget : Widget {
        public string url;
        public ImageWidget() {
            this.widgetType = "ImageWidget";
        }
    }   
    /**
     * <summary>
     * 条码
     * </summary>
     * <version>1.0</version>
     * <date>2019-03-31</date>
     */
    public class BarcodeWidget : Widget {
        public string text;
        /// <summary>
        /// BarcodeComponent accepts "1" for a linear code and "2" for a two-dimensional one and
        /// skips any other value. text is the content that gets encoded.
        /// </summary>
        public string barcode;
        public BarcodeWidget() {
            this.widgetType = "BarcodeWidget";
        }
    }
    /**
     * <summary>
     * 画布
     * </summary>
     * <version>1.0</version>
     * <date>2019-03-31</date>
     */
    public class Tag {
       /// <summary>
       /// Widgets are drawn in list order, so a later widget paints over an earlier one where their
       /// boxes overlap.
       /// </summary>
       public List<Widget> widgets; 
    }
    /**
     * <version>1.0</version>
     * <date>2019-03-31</date>
     */
    public class PrintMsg {
        /* 打印纸 */
        public Paper paper;
        /* 样式 */
        public List<Style> styles;
        /* 标带 */
        public List<Tag> tags;
        public string printName;
    }
}
