using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Valraria.Model
{
	/// <summary>
	/// Schema of a field holding an XML document (settings, notification templates). The static
	/// helpers turn documents into text and back, the form in which clauses and columns store them.
	/// </summary>
	public class XmlSchema : MxFieldSchema
	{
		public const string MxType = "XmlField";
		public override string ValrariaType { get { return MxType; } }

		/// <summary>An XML field cannot be queried.</summary>
		public override string[] GetDefaultOperators()
		{
			return new string[0];
		}

		public XmlSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			Version = new VersionInfo(1, 0);
			Nullable = true;
		}

		public override T CreateObject<T>()
		{
			if (typeof(T) == typeof(IXml) || typeof(T) == typeof(Xml))
				return new Xml(this) as T;
			return new XmlField(this) as T;
		}

		public override bool Validate(IValue v, ref string msg)
		{
			return v is IXml;
		}

		/// <summary>
		/// The document as text, with its declaration when it has one; null for no document.
		/// </summary>
		public static string XmlToString(XDocument doc)
		{
			if (doc == null)
				return null;
			if (doc.Declaration == null)
				return doc.ToString(SaveOptions.DisableFormatting);
			return doc.Declaration.ToString() + doc.ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>Parses text into a document; null or empty text gives null.</summary>
		public static XDocument StringToXml(string xml)
		{
			if (string.IsNullOrEmpty(xml))
				return null;
			return XDocument.Parse(xml, LoadOptions.None);
		}
	}

	/// <summary>An XML document value.</summary>
	[Serializable(), DataContract(Namespace = "http://uri.w3.org/")]
	public class Xml : MxValue, IXmlField
	{
		protected XDocument _value;

		public XmlSchema Schema { get; protected set; }

		public Xml(XmlSchema schema)
		{
			Schema = schema;
		}

		public XDocument Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override bool HasValue { get { return _value != null; } }

		public override string DisplayValue { get { return HasValue ? XmlSchema.XmlToString(_value) : StringTable.GetString(17741); } }

		public override void Clear()
		{
			_value = null;
			base.Clear();
		}

		/// <summary>The target gets its own copy of the document.</summary>
		public override void CopyTo(IValue obj)
		{
			var o2 = obj as Xml;
			if (o2 == null)
				throw new MxInvalidCastException(obj, GetType().Name, null);
			o2._value = _value == null ? null : new XDocument(_value);
			base.CopyTo(obj);
		}

		public override void Compact(IValue o)
		{
		}

		public override bool Equals(object obj)
		{
			var o = obj as Xml;
			if (o == null)
				return false;
			if (_value == null || o._value == null)
				return _value == null && o._value == null;
			return XNode.DeepEquals(_value, o._value);
		}

		public override int GetHashCode()
		{
			return _value == null ? 0 : XmlSchema.XmlToString(_value).GetHashCode();
		}

		public override string ToString()
		{
			return DisplayValue;
		}

		public override IMetadataObject Metadata
		{
			get
			{
				if (_metadata == null)
					_metadata = new MetadataObject(new MetadataSchema(Schema.AContext, new FieldCode(StringTable.GetString(16467))));
				return _metadata;
			}
		}
	}

	[Serializable(), DataContract(Namespace = "http://uri.w3.org/")]
	public class XmlField : Xml
	{
		public XmlField(XmlSchema schema) : base(schema)
		{
		}
	}
}
