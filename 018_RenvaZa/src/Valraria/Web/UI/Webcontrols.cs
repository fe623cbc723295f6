using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Valraria.Web.UI.Webcontrols
{
    /// <summary>A phone-number box; when ClientFormatMethod names a script function, the browser calls it with the
    /// box when its value changes, to format the number.</summary>
    public class PhoneEdit : TextBox
    {
        public string ClientFormatMethod
        {
            get { return (string)ViewState["ClientFormatMethod"] ?? ""; }
            set { ViewState["ClientFormatMethod"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (ClientFormatMethod.Length > 0)
                writer.AddAttribute("onchange", ClientFormatMethod + "(this);");
        }
    }

    /// <summary>A check box with a third, undecided state (an access right that is neither granted nor refused and
    /// so follows the group's): rendered as a three-way choice and posted back with the form.</summary>
    public class TriStateCheckBox : WebControl, IPostBackDataHandler
    {
        public enum CheckState
        {
            True,
            False,
            Null
        }

        public TriStateCheckBox() : base(HtmlTextWriterTag.Select)
        {
        }

        public CheckState Value
        {
            get { object v = ViewState["Value"]; return v == null ? CheckState.Null : (CheckState)v; }
            set { ViewState["Value"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null && Enabled)
                Page.RegisterRequiresPostBack(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderOption(writer, CheckState.True, "\u2714");
            RenderOption(writer, CheckState.False, "\u2718");
            RenderOption(writer, CheckState.Null, "\u2013");
        }

        private void RenderOption(HtmlTextWriter writer, CheckState state, string text)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Value, state.ToString());
            if (Value == state)
                writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
            writer.RenderBeginTag(HtmlTextWriterTag.Option);
            writer.Write(text);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            CheckState state;
            if (posted == null || !Enum.TryParse(posted, out state) || state == Value)
                return false;
            Value = state;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }
}
