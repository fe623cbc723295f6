using System;
using QuaneTec.Client.Rest;

namespace QuaneTec.Client.Object
{
	// Defines the fields and properties of a Document
	public class DocumentSchema : MxEntrySchema
	{
		public DocumentSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public override MxObject CreateObject() => new Document(this);

		/// <summary>
		/// Adds a new property to this object using the fields from the schema parameter, where o defines the field to create.
		///
		/// All data related to the value (eg: types) are contained in the given field.
		/// </summary>
		/// <param name="o">A field to intialize with</param>
		/// <returns>Whether the property was added, and has been added to XPaths</returns>
		public override bool AddProperty(SchemaEntry o)
		{
			// From L2P9 on the base class handles every field, including key and Parent.
			if (Environment.CompatibilityLevel >= MX.CompatibilityLevel.L2P9)
			{
				return base.AddProperty(o);
			}

			var handled = true;

			// The value of apt is never used.
			var apt = o.Property<MxList<string>>("appliesTo");

			var scode = o.Property<MxString>("key").Value;

			var fcode = new FieldCode(Code, scode);
			if (MX.CaselessSysEqual(scode, "key"))
			{
				// The key is an int32 DocumentKey checked against the "Document" type.
				AddProperty(scode, new MxInt32KeySchema(Environment, fcode, () => new DocumentKey(), o));
			}
			else if (MX.CaselessSysEqual(scode, "Parent"))
			{
				// Parent gets a mutable schema, so its value type is not fixed by this schema.
				AddProperty(scode, new MxMutableSchema(Environment, fcode, o));
			}
			else
			{
				handled = base.AddProperty(o);
			}

			return handled;
		}

		protected override bool AddProperty(string type, string scode, SchemaEntry o)
		{
			var handled = true;

			if (MX.CaselessSysEqual(scode, "key"))
			{
				AddProperty(scode, new MxInt32KeySchema(Environment, new FieldCode(Code, scode), () => new DocumentKey()));
			}
			else if (MX.CaselessSysEqual(scode, "Parent"))
			{
				// Same Parent rule as the older path above, without a field description.
				AddProperty(scode, new MxMutableSchema(Environment, new FieldCode(Code, scode)));
			}
			else
			{
				handled = base.AddProperty(type, scode, o);
			}

			return handled;
		}

		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode))
			{
				return false;
			}

			// Default key when the schema does not declare one.
			AddProperty("Key", x => new MxInt32KeySchema(Environment, x, () => new DocumentKey()));
			return true;
		}

		protected override MxObject CreatePropertyObject(MxSchema sch, string fcode) => base.CreatePropertyObject(sch, fcode);
	}

	// Defines the details of a document.
	public class DocumentKey : MxInt32Key
	{
		public DocumentKey() : base("Document")
		{
		}

		/// <summary>
		/// Builds the key from a packed string through MxInt32Key.
		/// </summary>
		public DocumentKey(string value) : base("Document", value)
		{
		}

		public DocumentKey(int id) : base("Document", id)
		{
		}

		public override bool TryParse(string value) => base.TryParse(value);
	}

	/// <summary>
	/// Shows its key when present, otherwise the base text.
	/// </summary>
	public class Document : MxEntry<DocumentSchema, DocumentKey>
	{
		public Document(DocumentSchema sch) : base(sch)
		{
		}

		public override string ToString()
		{
			if (HasValue && HasPropertyValue("key")) {
				return $"Key={Key}";
			}

			return base.ToString();
		}
	}
}
