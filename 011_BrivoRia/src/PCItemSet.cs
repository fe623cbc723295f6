using System.Collections;
using System.Xml;

namespace BrivoRia
{
    /// <summary>The products or the categories a case can have (PCItem), as the server lists them.</summary>
    public class PCItemSet
    {
        public ArrayList Items = new ArrayList();

        /// <summary>Reads the Value children of a UDF node of the GETPRODUCTCATEGORYUDFS answer.</summary>
        public PCItemSet(XmlNode udf)
        {
            if (udf == null)
                return;
            foreach (XmlNode value in udf.SelectNodes("Value"))
                Items.Add(new PCItem(value.InnerText, false));
        }

        /// <summary>The chosen values, one a line, as the server stores a multi-value field.</summary>
        public string DisplayValue()
        {
            string s = "";
            foreach (PCItem item in Items)
            {
                if (item.Value)
                    s += (s.Length > 0 ? "\r\n" : "") + item.Name;
            }
            return s;
        }
    }
}
