/*
 * Stores a hyperlink as a URL plus optional link text, kept in step with a combined value string
 * that joins them. The URL and Text setters rebuild all three through Assign(url, text), and the
 * Value setter splits a combined string through Assign(value). Whether the link counts as set
 * depends only on the combined value being non-null, which drives HasValue, equality, hashing and
 * ToString.
 */
using System;
using System.Linq;

namespace Valraria.Model
{
	public class Hyperlink : MxValue, IHyperlink
	{
		/// <summary>Joins the URL and the text; Assign(string) splits them again at the first space.</summary>
		private const string ValueDelimiter = " ";
		#region Properties
		protected string _url;
		protected string _text;
		protected string _value;

		public HyperlinkSchema Schema { get; protected set; }
        public override bool HasValue { get { return _value != null; } }

        public string URL
        {
            get { return _url; }
            set { Assign(value,_text); }
        }

        public string Text
        {
            get { return _text; }
            set { Assign(_url,value); }
        }

        public string Value
        {
            get { return _value; }
            set { Assign(value); }
        }
        public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }
        #endregion

        #region Constructors

		public Hyperlink(HyperlinkSchema schema)
		{
			Schema = schema;
            _value = null;
		}
		#endregion

		#region Overridden Methods/Operators

        public override void Clear()
        {
            _value = null;
            base.Clear();
        }

        public override void CopyTo(IValue obj)
        {
            IHyperlink f = obj as IHyperlink;
            if ( f == null )
                throw new MxInvalidCastException(obj,"Hyperlink");
            // An unset source clears the target; a set one is rebuilt there from URL and text, so
            // the URL is trimmed again.
            if ( _value != null )
                f.Assign(_url,_text);
            else
                f.Assign((string)null);
            base.CopyTo(obj);
        }

        public override void Compact(IValue o)
		{
		}

        public override int GetHashCode()
        {
            // Unset links hash to 0, and Equals treats two unset links as equal.
            if ( _value == null )
                return 0;
            return _value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Anything that is not a Hyperlink, including null, compares unequal.
            return Equals(obj as Hyperlink);
        }

        public virtual bool Equals(IValue obj)
        {
            return Equals(obj as Hyperlink);
        }

        public virtual bool Equals(Hyperlink v)
	    {
		    if ( v == null )
			    return false;
            if (_value == null)
                return v._value == null;
            if (v._value == null)
                return false;
            return ModelHelpers.EqualSys(_value, v._value);
	    }
        #endregion

        #region Helpers
        public bool Assign(string url,string text)
        {
            // Example: Assign(" a.b ", "Docs") stores URL "a.b" and value "a.b Docs"; with no text
            // the value is the trimmed URL and the text becomes empty.
            if ( !string.IsNullOrEmpty(url) )
            {
                _url = url.Trim();
                if ( !string.IsNullOrEmpty(text) )
                {
                    _text = text;
                    _value = string.Join(ValueDelimiter,_url,_text);
                }
                else
                {
                    _value = _url;
                    _text = string.Empty;
                }
            }
            else
            {
                // A null or empty URL is stored untrimmed and becomes the value, so a null URL
                // leaves the link unset even if text was given.
                _url = url;
                _text = text;
                _value = url;
            }
            return true;
        }

        public bool Assign(string value)
        {
            if ( value == null )
            {
                _url = null;
                _text = null;
                _value = null;
            }
            else
            {
                // Splits at the first space into at most two parts; for example "a.b Docs here"
                // gives URL "a.b" and text "Docs here".
                string [] x = value.TrimStart().Split(new char [] {' '},2,StringSplitOptions.RemoveEmptyEntries);
                // Input of only spaces leaves no parts, so all three strings become empty and the
                // link counts as set.
                if (x.Count()==0)
                {
                    _value = 
                    _url = 
                    _text = string.Empty;
                    return true;
                }
                _url = x[0];
                if (x.Count()>1)
                {
                    _text = x[1];
                    _value = string.Join(ValueDelimiter,_url,_text);
                }
                else
                {
                    _value = _url;
                    _text = string.Empty;
                }
            }
            return true;
        }
        public override string ToString()
        {
            if (HasValue)
                return string.Format("{0}",_value);
            return "[Not-Set]";
        }
        #endregion

        public override IMetadataObject Metadata
        {
            get
            {
                // Built on first access with a metadata schema under the _METADATA code and cached
                // for later calls.
                if (_metadata == null)
                    _metadata = new MetadataObject(new MetadataSchema(Schema.AContext, new FieldCode("_METADATA")));
                return _metadata;
            }
        }
    }
}
