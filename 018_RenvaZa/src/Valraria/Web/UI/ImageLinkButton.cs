using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Valraria.Web.UI
{
    /// <summary>The site's command button: a link button showing an optional image in front of its text.</summary>
    public class ImageLinkButton : LinkButton
    {
        [UrlProperty]
        public string ImageUrl
        {
            get { return (string)ViewState["ImageUrl"] ?? ""; }
            set { ViewState["ImageUrl"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (ImageUrl.Length > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(ImageUrl));
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
                writer.AddStyleAttribute("border", "0");
                writer.AddStyleAttribute("vertical-align", "middle");
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }
            base.RenderContents(writer);
        }
    }

    /// <summary>A date input box; the date is its text, in the user's short date format.</summary>
    public class MaxDatePicker : TextBox
    {
    }
}
