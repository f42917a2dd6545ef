/*
 * Turns a JSON print request into a PrintMsg and links its widgets to their styles. Str2PrintMsg
 * reads the paper, styles, tags and printName sections. parseStyle and parseTag pick the concrete
 * Style or Widget subclass from each entry's type string before deserializing, and parseTags wraps
 * each tag entry. ProcessPrintMsg then works on the resulting object, matching each widget's
 * styleName against the style codes so that drawing code can read widget.style.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Logging;
using Newtonsoft.Json.Linq;
using Common.Logging.Log4Net1213;
using System.Drawing.Printing;
using System.Drawing.Text;


/**
 * <summary>
 * 标带打印工具类
 * </summary>
 * <date>2019-04-01</date>
 */
namespace Com.Ralnolor.PrintOrder.TagPrint {
    public abstract class TagPrintUtil {
        private static readonly ILog LOG = LogManager.GetLogger<TagPrintUtil>();
        /// <summary>
        /// Attaches each widget's style by code. The first style with a given code wins. Empty or
        /// duplicate codes are logged and skipped, and unresolved widgets keep a null style.
        /// </summary>
        public static void ProcessPrintMsg(PrintMsg printMsg) {
            // Several widgets that name the same code receive the same Style object, so a change
            // made through one widget's style is seen by all of them.
            IDictionary<string, Style> dict = Com.Ralnolor.Common.Util.Map(printMsg.styles, delegate(Style obj, IDictionary<string, Style> dic){
                string code = obj.GetCode();
                if(String.IsNullOrEmpty(code) || dic.ContainsKey(code)) {
                    LOG.WarnFormat("样式编号已经存在或者为空[{0}]", code);
                } else {
                    dic[code] = obj;
                }
            });
            if(Com.Ralnolor.Common.Util.isNotEmpty(printMsg.tags)) {
                printMsg.tags.ForEach(delegate(Tag o){
                    // Returning here skips only this tag; the outer loop goes on with the next
                    // one.
                    if(Com.Ralnolor.Common.Util.isEmpty(o.widgets)) return;
                    o.widgets.ForEach(delegate(Widget a){
                        if(Com.Ralnolor.Common.Util.isNotBlank(a.styleName)) {
                            if(dict.ContainsKey(a.styleName)) {
                                a.style = dict[a.styleName];
                            } else {
                                // The widget keeps whatever style it already had, which is null
                                // unless the JSON supplied one, and TagComponent then skips it.
                                LOG.InfoFormat("{0} 没有对应的样式", a.styleName);
                            }
                        } else {
                            LOG.InfoFormat("{0} 样式名称为空", a.code);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Any missing section becomes null, except printName, which becomes "".
        /// </summary>
        public static PrintMsg Str2PrintMsg(JToken token) {
            PrintMsg printMsg = new PrintMsg();
            JToken paper = token["paper"];
            LOG.InfoFormat("ToObject [{0}]", "paper");
            // Json.NET fills Paper's public fields from JSON properties with matching names;
            // properties with no matching field are ignored.
            printMsg.paper = paper == null ? null : paper.ToObject<Paper>();
            /* 样式 */
            JToken styles = token["styles"];
            LOG.InfoFormat("ToObject [{0}]", "styles");
            // A missing section gives null here, while an empty array gives an empty list from
            // parseStyle, so callers may see either.
            printMsg.styles = styles == null ? null : parseStyle(styles);
            /* 标带 */
            JToken tags = token["tags"];
            LOG.InfoFormat("ToObject [{0}]", "tags");
            printMsg.tags = tags == null ? null : parseTags(tags);
            /* printName */
            JToken printName = token["printName"];
            LOG.InfoFormat("ToObject [{0}]", "printName");
            printMsg.printName = printName == null ? "" : printName.Value<string>();
            LOG.InfoFormat("printName [{0}]", printMsg.printName);
            return printMsg;
        }

        /// <summary>
        /// Picks the concrete type from "styleType". An unknown or missing type is logged and left
        /// out of the list.
        /// </summary>
        static List<Style> parseStyle(JToken styles) {
            List<Style> list = new List<Style>();
            if(styles.HasValues) {
                foreach(JToken token in styles.Values<JToken>()) {
                    JToken styleType = token["styleType"];
                    // The type name must match exactly, including case, so "textStyle" and a
                    // missing key both end in the unsupported branch.
                    string _styleType = styleType == null ? "" : styleType.Value<string>();
                    Style style = null;
                    if("TextStyle".Equals(_styleType)) {
                        // Fields absent from the JSON keep the values set by the constructor and
                        // initializers; for example, textAlign stays 10 and fontColor stays
                        // 0xffffff.
                        style = token.ToObject<TextStyle>();
                    } else if("ImageStyle".Equals(_styleType)) {
                        style = token.ToObject<ImageStyle>();
                    } else if("DefaultStyle".Equals(_styleType)) {
                        style = token.ToObject<DefaultStyle>();
                    } else {
                        LOG.InfoFormat("不支持的样式类型: [{0}]", _styleType);
                    }
                    // Dropped entries leave no gap, so list positions need not match the positions
                    // in the JSON array.
                    if(style != null) list.Add(style);
                }
            }
            return list;
        }
        static List<Tag> parseTags(JToken tags) {
            List<Tag> list = new List<Tag>();
            if(tags.HasValues) {
                foreach(JToken token in tags.Values<JToken>()) {
                    // parseTag always returns a Tag, so every entry in the JSON array yields one
                    // Tag, even one with no usable widgets.
                    Tag tag = parseTag(token);
                    list.Add(tag);
                }
            }
            return list;
        }

        /// <summary>
        /// Picks the concrete type from "widgetType". An unknown or missing type is logged and left
        /// out, so a tag always gets a list, which may be empty.
        /// </summary>
        static Tag parseTag(JToken token) {
            Tag tag = new Tag();
            /* 标带上的控件 */
            JToken widgets = token["widgets"];
            List<Widget> _widgets = new List<Widget>();
            // A missing "widgets" key and an empty array both leave the tag with an empty list.
            if(widgets != null && widgets.HasValues) {
                foreach(JToken m in widgets.Values<JToken>()) {
                    JToken widgetType = m["widgetType"];
                    // Matching is exact and case-sensitive, so "textWidget" is treated as
                    // unsupported.
                    string _widgetType = widgetType == null ? "" : widgetType.ToObject<string>();
                    Widget widget = null;
                    if("TextWidget".Equals(_widgetType)) {
                        widget = m.ToObject<TextWidget>();
                    } else if("ImageWidget".Equals(_widgetType)) {
                        widget = m.ToObject<ImageWidget>();
                    } else if("BarcodeWidget".Equals(_widgetType)) {
                        widget = m.ToObject<BarcodeWidget>();
                    } else {
                        LOG.InfoFormat("不支持的控件类型: {0}", _widgetType);
                    }
                    if(widget != null) {
                        _widgets.Add(widget);
                    }
                }
            }
            tag.widgets = _widgets;
            return tag;
        }
    }
}
