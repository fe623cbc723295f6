/*
 * Schema for XML values, whose instances CreateObject produces as MxXml objects. It also offers
 * static helpers to turn a string into an XDocument and an XDocument into a string.
 */
namespace QuaneTec.Client.Object
{
	using System.Xml.Linq;
	using System.IO;
	using System.Text;
	using System;
    public class MxXmlSchema : MxSchema
    {
    	public MxXmlSchema(MxEnvironment env, FieldCode code) : base(env, code)
    	{
    	}

    	public MxXmlSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
    	{
    	}

        public override MxObject CreateObject()
        {
            return new MxXml(this);
        }

        /// <summary>
        /// XDocument.Save takes the encoding it writes in the XML declaration from the writer's
        /// Encoding property. StringWriterUtf8 is used so that "utf-8" is declared instead of the
        /// UTF-16 that a plain StringWriter reports.
        /// </summary>
        public static string XmlToString(XDocument xdoc)
        {
            StringWriter textWriter;
            if (xdoc.Declaration != null) 
            {
                textWriter = new StringWriterUtf8(xdoc.Declaration.Encoding);
            }
            else 
            {
                textWriter = new StringWriterUtf8("utf-8");
            }
            // DisableFormatting writes the document without added indentation or line breaks.
            xdoc.Save(textWriter, SaveOptions.DisableFormatting);
            return textWriter.ToString();
        }

        public static XDocument StringToXml(string data)
        {
            // A null or empty string returns null instead of a document. Other text goes to
            // XDocument.Parse, which throws on malformed XML.
            if (string.IsNullOrEmpty(data)) 
            {
                return null;
            }

            return XDocument.Parse(data);
        }

        protected class StringWriterUtf8 : StringWriter
        {
            protected string encoding;

            public StringWriterUtf8(string encoding)
            {
                this.encoding = encoding;
            }

            /// <summary>
            /// Names are compared without regard to case, so "UTF-8" also gives Encoding.UTF8. Any
            /// other name, for example "iso-8859-1", falls back to StringWriter's UTF-16 encoding.
            /// </summary>
            public override Encoding Encoding
            {
                get 
                {
                    if (MX.CaselessSysEqual(encoding, "utf-8")) 
                    {
                        return Encoding.UTF8; 
                    }
                    else 
                    {
                        return base.Encoding;
                    }
                }
            }
        }
    }
}
