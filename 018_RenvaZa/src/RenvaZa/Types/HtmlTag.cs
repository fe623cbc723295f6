using System.Collections.Generic;
using System.Text;
using System.Web;

namespace RenvaZa
{
    /// <summary>An HTML element built in code (the master page's help menu): attributes, text and child elements;
    /// Code gives its markup, with the text encoded (callers encode the attribute values they pass).</summary>
    public class HtmlTag
    {
        private readonly string name;
        private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
        private readonly List<HtmlTag> children = new List<HtmlTag>();
        private string text = "";

        public HtmlTag(string tagName)
        {
            name = tagName;
        }

        public void AddAttribute(string attribute, string value)
        {
            attributes.Add(new KeyValuePair<string, string>(attribute, value));
        }

        public void SetText(string value)
        {
            text = value ?? "";
        }

        public void InsertTag(HtmlTag child)
        {
            children.Add(child);
        }

        public string Code
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append('<').Append(name);
                foreach (KeyValuePair<string, string> a in attributes)
                    sb.Append(' ').Append(a.Key).Append("=\"").Append(a.Value).Append('"');
                sb.Append('>').Append(HttpUtility.HtmlEncode(text));
                foreach (HtmlTag child in children)
                    sb.Append(child.Code);
                sb.Append("</").Append(name).Append('>');
                return sb.ToString();
            }
        }
    }
}
