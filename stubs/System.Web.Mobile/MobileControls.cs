// Stand-in for the ASP.NET mobile controls (System.Web.UI.MobileControls of System.Web.Mobile; Mono's build is empty):
// MobilePage, Form, Panel, Label, Link, Image, Command, TextBox, DeviceSpecific and MobileListItem, with the members the project calls.
// Each control renders through the HTML device adapter that AdapterMap finds for it (Adapters/). Differences from the
// original framework: a MobilePage is a plain Page, so its markup puts the mobile Form inside <form runat="server">
// (view state and postback are the page's own); DeviceSpecific holds its Header/Footer/Content templates directly
// (no <Choice> and device filters: every device is served as an HTML browser).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Web.UI.MobileControls.Adapters;

namespace System.Web.UI.MobileControls
{
    /// <summary>A page of mobile controls.</summary>
    public class MobilePage : Page
    {
    }

    /// <summary>Layout style of a mobile control (the adapters open and close its layout around the control).</summary>
    public class Style
    {
    }

    /// <summary>Base of the mobile controls: rendering goes to the control's device adapter.</summary>
    public abstract class MobileControl : Control, IAttributeAccessor
    {
        private Style style;
        private ControlAdapter adapter;
        private readonly Dictionary<string, string> customAttributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Whether a line break follows the control (default true).</summary>
        [DefaultValue(true)]
        public virtual bool BreakAfter
        {
            get { object o = ViewState["BreakAfter"]; return o == null || (bool)o; }
            set { ViewState["BreakAfter"] = value; }
        }

        public virtual Style Style
        {
            get { return style ?? (style = new Style()); }
        }

        /// <summary>Attributes in the markup that are no property of the control; the adapters write them out.</summary>
        public IDictionary<string, string> CustomAttributes
        {
            get { return customAttributes; }
        }

        /// <summary>The device adapter that renders this control.</summary>
        public new ControlAdapter Adapter
        {
            get
            {
                if (adapter == null)
                {
                    adapter = (ControlAdapter)Activator.CreateInstance(AdapterMap.AdapterTypeFor(GetType()));
                    adapter.Control = this;
                }
                return adapter;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            Adapter.Render(writer as HtmlMobileTextWriter ?? new HtmlMobileTextWriter(writer));
        }

        /// <summary>Renders the child controls (called by the adapters).</summary>
        public void RenderChildrenTo(HtmlTextWriter writer)
        {
            base.RenderChildren(writer);
        }

        string IAttributeAccessor.GetAttribute(string key)
        {
            string value;
            return customAttributes.TryGetValue(key, out value) ? value : null;
        }

        void IAttributeAccessor.SetAttribute(string key, string value)
        {
            customAttributes[key] = value;
        }
    }

    /// <summary>A mobile control with a text.</summary>
    public abstract class TextControl : MobileControl
    {
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        protected override void AddParsedSubObject(object obj)
        {
            LiteralControl literal = obj as LiteralControl;
            if (literal != null)
                Text = literal.Text.Trim();
            else
                base.AddParsedSubObject(obj);
        }
    }

    public class Label : TextControl
    {
    }

    /// <summary>A hyperlink.</summary>
    public class Link : TextControl
    {
        public string NavigateUrl
        {
            get { return (string)ViewState["NavigateUrl"] ?? ""; }
            set { ViewState["NavigateUrl"] = value; }
        }
    }

    /// <summary>An image, a link when NavigateUrl is set.</summary>
    public class Image : MobileControl
    {
        public string ImageUrl
        {
            get { return (string)ViewState["ImageUrl"] ?? ""; }
            set { ViewState["ImageUrl"] = value; }
        }

        public string NavigateUrl
        {
            get { return (string)ViewState["NavigateUrl"] ?? ""; }
            set { ViewState["NavigateUrl"] = value; }
        }

        public string AlternateText
        {
            get { return (string)ViewState["AlternateText"] ?? ""; }
            set { ViewState["AlternateText"] = value; }
        }
    }

    /// <summary>A submit button that raises Click on the server.</summary>
    public class Command : TextControl, IPostBackDataHandler, IPostBackEventHandler
    {
        public event EventHandler Click;

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (postCollection[postDataKey] != null)
                Page.RegisterRequiresRaiseEvent(this);
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            OnClick(EventArgs.Empty);
        }

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }
    }

    /// <summary>An item of a mobile list: its text and value.</summary>
    public class MobileListItem
    {
        public MobileListItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }

        public string Value { get; set; }
    }

    /// <summary>A single-line text input.</summary>
    public class TextBox : TextControl, IPostBackDataHandler
    {
        public event EventHandler TextChanged;

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Text)
                return false;
            Text = posted;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnTextChanged(EventArgs.Empty);
        }

        protected virtual void OnTextChanged(EventArgs e)
        {
            if (TextChanged != null)
                TextChanged(this, e);
        }
    }

    /// <summary>A container of mobile controls.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class Panel : MobileControl
    {
    }

    /// <summary>A mobile form: its header, its controls and its footer.</summary>
    public class Form : Panel
    {
        private Panel header, footer;

        public string Title
        {
            get { return (string)ViewState["Title"] ?? ""; }
            set { ViewState["Title"] = value; }
        }

        /// <summary>The header, filled from a DeviceSpecific's HeaderTemplate.</summary>
        public Panel Header
        {
            get
            {
                if (header == null)
                {
                    header = new Panel();
                    Controls.AddAt(0, header);
                }
                return header;
            }
        }

        /// <summary>The footer, filled from a DeviceSpecific's FooterTemplate.</summary>
        public Panel Footer
        {
            get
            {
                if (footer == null)
                {
                    footer = new Panel();
                    Controls.Add(footer);
                }
                return footer;
            }
        }
    }

    /// <summary>Device-specific content of its parent: the Header and Footer templates go to the parent Form, the
    /// Content template in place.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class DeviceSpecific : Control
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(Panel)), Browsable(false)]
        public ITemplate HeaderTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(Panel)), Browsable(false)]
        public ITemplate FooterTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(Panel)), Browsable(false)]
        public ITemplate ContentTemplate { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Form form = Parent as Form;
            if (form != null && HeaderTemplate != null)
                HeaderTemplate.InstantiateIn(form.Header);
            if (form != null && FooterTemplate != null)
                FooterTemplate.InstantiateIn(form.Footer);
            if (ContentTemplate != null)
                ContentTemplate.InstantiateIn(this);
        }
    }
}
