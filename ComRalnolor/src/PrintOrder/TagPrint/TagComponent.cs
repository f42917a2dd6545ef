/*
 * Draws one tag by handing each of its widgets, in list order, to a new drawer chosen by runtime
 * type: text, image or barcode. The tag's offset, DPIs, fonts and Graphics are copied onto each
 * drawer, and the widget's own style becomes the drawer's box, so every widget is placed relative
 * to the tag. The Tag must be set through the write-only property before Paint. With no tag or an
 * empty widget list, nothing is drawn.
 */
using System.Drawing;
using System.Drawing.Text;


namespace Com.Ralnolor.PrintOrder.TagPrint {
    /**
     * <summary>
     * 标带
     * </summary>
     * <version>1.0</version>
     * <date>2019-04-01</date>
     */
    public class TagComponent : Component {
        private static readonly global::Common.Logging.ILog LOG = global::Common.Logging.LogManager.GetLogger("tc");
        /* 打印标带的内容 */
        private Tag tag;
        public Tag Tag {
            set {
                this.tag = value;
            }
        }
        /* 绘制标带 */
        /// <summary>
        /// Each widget is drawn by a new component that shares this tag's offset, DPI, fonts and
        /// Graphics.
        /// </summary>
        public override void Paint() {
            if(this.tag != null && Com.Ralnolor.Common.Util.isNotEmpty(tag.widgets)) {
                tag.widgets.ForEach(delegate(Widget o) {
                    // The clip is reset before each widget because a drawer such as
                    // BarcodeComponent leaves its own clip set on the shared Graphics.
                    graphics.ResetClip();
                    // A widget whose style was not resolved has no box and is skipped.
                    if(o.style == null) {
                        LOG.InfoFormat("{0} 没有对应的样式", o.code);
                        return;
                    }
                    Component component = null;
                    // The type tests run in order, so a subclass of one of these widget types gets
                    // that type's drawer. Unknown types are logged and skipped without stopping
                    // the loop.
                    if(o is TextWidget) {
                        component = new TextComponent ();
                    } else if(o is ImageWidget) {
                        component = new ImageComponent();
                    } else if(o is BarcodeWidget) {
                        component = new BarcodeComponent();
                    } else {
                         LOG.InfoFormat("不支持的区域类型: {0}", o.GetType());
                        return;
                    }
                    /* 配置参数 */                    
                    component.Offset = this.Offset;
                    component.SrcDPI = this.SrcDPI;
                    component.NewDPI = this.NewDPI;
                    component.FontCollection = this.FontCollection;
                    component.Widget = o;
                    component.Style = o.style;
                    component.Graphics = this.Graphics;
                    //绘制
                    component.Paint();
                    // This return only leaves the delegate for the current widget; ForEach goes on
                    // to the next one.
                    return;    
                });
            }        
        }
    }
}
