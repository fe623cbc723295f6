// Stand-in for the HTML device adapters of the ASP.NET mobile controls (System.Web.UI.MobileControls.Adapters of
// System.Web.Mobile; Mono's build is empty): each writes its control as plain HTML. AdapterMap picks a control's
// adapter as the original configuration did: the <mobileControls> section of the site's web.config
// (<control name="Type, Assembly" adapter="Type, Assembly"/> under a <device> element), else the adapter of the
// nearest mobile-controls base class (Html<Name>Adapter).
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Hosting;
using System.Web.Mobile;
using System.Xml;

namespace System.Web.UI.MobileControls.Adapters
{
    /// <summary>Renders a mobile control for a device.</summary>
    public abstract class ControlAdapter
    {
        public MobileControl Control { get; set; }

        public Page Page
        {
            get { return Control.Page; }
        }

        /// <summary>The capabilities of the requesting device.</summary>
        public virtual MobileCapabilities Device
        {
            get
            {
                HttpContext context = HttpContext.Current;
                // In this stub the capabilities come from HttpContext.Current, and with no current
                // context they form an empty set, so RequiresAttributeColonSubstitution reads
                // false. The mobile controls instead take them from the page's own request.
                return MobileCapabilities.From(context == null ? null : context.Request.Browser);
            }
        }

        public virtual Style Style
        {
            get { return Control.Style; }
        }

        public virtual void Render(HtmlTextWriter writer)
        {
            Control.RenderChildrenTo(writer);
        }

        /// <summary>An URL as the browser gets it: "~/..." from the application's root, others as they are.</summary>
        protected string Resolve(string url)
        {
            return url.StartsWith("~") ? Control.ResolveUrl(url) : url;
        }
    }

    /// <summary>Base of the HTML adapters.</summary>
    public class HtmlControlAdapter : ControlAdapter
    {
        public override void Render(HtmlTextWriter writer)
        {
            Render(writer as HtmlMobileTextWriter ?? new HtmlMobileTextWriter(writer));
        }

        public virtual void Render(HtmlMobileTextWriter writer)
        {
            Control.RenderChildrenTo(writer);
        }

        /// <summary>Writes the control's id and its custom attributes.</summary>
        protected virtual void AddAttributes(HtmlMobileTextWriter writer)
        {
            if (Control.ID != null)
                writer.WriteAttribute("id", Control.ClientID);
            foreach (KeyValuePair<string, string> attribute in Control.CustomAttributes)
                writer.WriteAttribute(attribute.Key, attribute.Value, true);
        }
    }

    public class HtmlPanelAdapter : HtmlControlAdapter
    {
        public override void Render(HtmlMobileTextWriter writer)
        {
            writer.WriteBeginTag("div");
            AddAttributes(writer);
            writer.Write(HtmlTextWriter.TagRightChar);
            Control.RenderChildrenTo(writer);
            writer.WriteEndTag("div");
        }
    }

    public class HtmlFormAdapter : HtmlPanelAdapter
    {
    }

    public class HtmlLabelAdapter : HtmlControlAdapter
    {
        public override void Render(HtmlMobileTextWriter writer)
        {
            writer.EnterLayout(Style);
            writer.WriteBeginTag("span");
            AddAttributes(writer);
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteEncodedText(((TextControl)Control).Text);
            writer.WriteEndTag("span");
            writer.ExitLayout(Style, Control.BreakAfter);
        }
    }

    public class HtmlLinkAdapter : HtmlControlAdapter
    {
        public override void Render(HtmlMobileTextWriter writer)
        {
            Link link = (Link)Control;
            writer.EnterLayout(Style);
            writer.WriteBeginTag("a");
            writer.WriteAttribute("href", Resolve(link.NavigateUrl), true);
            AddAttributes(writer);
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteEncodedText(link.Text.Length > 0 ? link.Text : link.NavigateUrl);
            writer.WriteEndTag("a");
            writer.ExitLayout(Style, Control.BreakAfter);
        }
    }

    public class HtmlImageAdapter : HtmlControlAdapter
    {
        public override void Render(HtmlMobileTextWriter writer)
        {
            Image image = (Image)Control;
            writer.EnterLayout(Style);
            if (image.NavigateUrl.Length > 0)
            {
                writer.WriteBeginTag("a");
                writer.WriteAttribute("href", Resolve(image.NavigateUrl), true);
                writer.Write(HtmlTextWriter.TagRightChar);
            }
            writer.WriteBeginTag("img");
            writer.WriteAttribute("src", Resolve(image.ImageUrl), true);
            writer.WriteAttribute("alt", image.AlternateText, true);
            AddAttributes(writer);
            writer.Write(HtmlTextWriter.SelfClosingTagEnd);
            if (image.NavigateUrl.Length > 0)
                writer.WriteEndTag("a");
            writer.ExitLayout(Style, Control.BreakAfter);
        }
    }

    public class HtmlCommandAdapter : HtmlControlAdapter
    {
        public override void Render(HtmlMobileTextWriter writer)
        {
            writer.EnterLayout(Style);
            writer.WriteBeginTag("input");
            writer.WriteAttribute("type", "submit");
            writer.WriteAttribute("name", Control.UniqueID);
            writer.WriteAttribute("value", ((TextControl)Control).Text, true);
            AddAttributes(writer);
            writer.Write(HtmlTextWriter.SelfClosingTagEnd);
            writer.ExitLayout(Style, Control.BreakAfter);
        }
    }

    public class HtmlTextBoxAdapter : HtmlControlAdapter
    {
        public override void Render(HtmlMobileTextWriter writer)
        {
            string name = Control.UniqueID;
            if (Device.RequiresAttributeColonSubstitution)
                name = name.Replace(':', ',');
            writer.EnterLayout(Style);
            writer.WriteBeginTag("input");
            writer.WriteAttribute("type", "text");
            writer.WriteAttribute("name", name);
            writer.WriteAttribute("value", ((TextControl)Control).Text, true);
            AddAttributes(writer);
            writer.Write(HtmlTextWriter.SelfClosingTagEnd);
            writer.ExitLayout(Style, Control.BreakAfter);
        }
    }

    /// <summary>The writer the HTML adapters render to.</summary>
    public class HtmlMobileTextWriter : HtmlTextWriter
    {
        public HtmlMobileTextWriter(TextWriter writer) : base(writer)
        {
        }

        /// <summary>Opens the layout of a control (the default style needs no element).</summary>
        public virtual void EnterLayout(Style style)
        {
        }

        /// <summary>Closes the layout of a control, with a line break after it when asked.</summary>
        public virtual void ExitLayout(Style style, bool breakAfter)
        {
            if (breakAfter)
                Write("<br />");
        }

        public virtual void ExitLayout(Style style)
        {
            ExitLayout(style, false);
        }
    }

    /// <summary>Which adapter renders which control type.</summary>
    public static class AdapterMap
    {
        private static readonly Dictionary<Type, Type> cache = new Dictionary<Type, Type>();
        private static Dictionary<string, string> configured;

        public static Type AdapterTypeFor(Type controlType)
        {
            lock (cache)
            {
                Type adapter;
                if (cache.TryGetValue(controlType, out adapter))
                    return adapter;
                for (Type t = controlType; t != null && t != typeof(Control); t = t.BaseType)
                {
                    string name;
                    if (Configured().TryGetValue(t.FullName, out name))
                        adapter = Type.GetType(name, true);
                    else if (t.Namespace == typeof(MobileControl).Namespace && t.Assembly == typeof(MobileControl).Assembly)
                        adapter = typeof(ControlAdapter).Assembly.GetType(typeof(ControlAdapter).Namespace + ".Html" + t.Name + "Adapter");
                    if (adapter != null)
                        break;
                }
                cache[controlType] = adapter ?? typeof(HtmlControlAdapter);
                return cache[controlType];
            }
        }

        /// <summary>Control type name to adapter type name, from the site's web.config.</summary>
        private static Dictionary<string, string> Configured()
        {
            if (configured != null)
                return configured;
            configured = new Dictionary<string, string>();
            string path = HostingEnvironment.ApplicationPhysicalPath == null ? null
                : Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "web.config");
            if (path == null || !File.Exists(path))
                return configured;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement control in doc.SelectNodes("/configuration/system.web/mobileControls/device/control"))
            {
                string controlName = control.GetAttribute("name").Split(',')[0].Trim();
                configured[controlName] = control.GetAttribute("adapter");
            }
            return configured;
        }
    }
}
