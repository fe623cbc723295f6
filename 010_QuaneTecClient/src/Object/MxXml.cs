using System;
using System.Xml.Linq;

namespace QuaneTec.Client.Object
{
	/// <summary> Used for email body, etc... Holds raw formatted XML, not the Csl macro 'X' type dump. </summary>
	public class MxXml : MxValue
	{
		public MxXmlSchema Schema { get; protected set; }

		public override bool HasValue { get { return Value != null; } }
		public XDocument Value { get; set; }

		public override string DisplayValue { get; set; }

		/// <summary> @internal Create an empty MxXml object. </summary>
		public MxXml()
		{
			Schema = null;
			Value = null;
			DisplayValue = null;
		}

		/// <summary> @internal Create an MxXml object that contains the specified value. </summary>
		public MxXml(XDocument value)
		{
			Schema = null;
			Value = value;
			DisplayValue = null;
		}

		/// <summary> @internal Create an empty MxXml object using the specified schema. </summary>
		public MxXml(MxXmlSchema sch)
		{
			Schema = sch;
			Value = null;
			DisplayValue = null;
		}

		/// <summary> @internal Create an MxXml object that contains the specified value and a constraint. </summary>
		public MxXml(MxXmlSchema sch, XDocument value)
		{
			Schema = sch;
			Value = value;
			DisplayValue = null;
		}

		public override void CloneTo(MxObject v)
		{
			MxXml xml = v as MxXml;
			// Throws unless the target is an MxXml. Only the document reference is copied, not the
			// document itself.
			if (!(v is MxXml)) throw new InvalidCastException();

			xml.Value = Value;
		}

		public override void Clear()
		{
			// DisplayValue is left as it is.
			Value = null;
		}

		public override string ToString()
		{
			string ret;
			// A value renders in double quotes, and an empty one renders as "NoValue".
			if (HasValue) ret = string.Format("\"{0}\"", Value);
			else ret = "NoValue";

			return ret;
		}
	}
}
