/*
 * Defines the note entry, its 32-bit key under object name 'Note', and the schema that builds a
 * note's property schemas. Below compatibility Level1 the schema gives 'key' an MxInt32KeySchema
 * producing NoteKey and 'Parent' an MxMutableSchema, and passes other properties to the base. At
 * Level1 or above it defers entirely to the base.
 */
using System;
using System.Linq;
using MX = QuaneTec.Client.MX;

namespace QuaneTec.Client.Object
{
	public class Note : MxEntry<NoteSchema, NoteKey>
	{
		public Note(NoteSchema sch) 
			: base(sch)
		{ }

		public override string ToString()
		{
			if (HasValue)
			{
				// The key is preferred over the text for display.
				if (HasPropertyValue("key")) return "Key=" + Key.ToString();
				if (HasPropertyValue("text")) return "Text=" + Property("text").ToString();
			}

			return base.ToString();
		}
	}

	public class NoteKey : MxInt32Key
	{
		public NoteKey()
			: base("Note")
		{ }

		public NoteKey(int id)
			: base("Note", id)
		{ }

		public override bool TryParse(string value)
		{
			return base.TryParse(value);

		}
	}

	public class NoteSchema : MxEntrySchema
	{
		/// <summary> @internal Create an entry schema from the schema code. </summary>
		public NoteSchema(MxEnvironment env, FieldCode code) : base(env, code) { }

		public override MxObject CreateObject()
		{
			return new Note(this);
		}

		public override bool AddProperty(SchemaEntry o)
		{
			// return the base class when we know the parser makes objects compatible...
			if (MxSchemaLevel.Level1 <= Environment.CompatibilityLevel) return base.AddProperty(o);

			bool ret = true;
			var ats = o.Property<MxList<string>>("appliesTo");
			string scode = o.Property<MxString>("key").Value;
			FieldCode fcode = new FieldCode(Code, scode);
			// 'key' and 'Parent' are matched without regard to case.
			if (MX.CaselessSysEqual(scode, "key"))
				AddProperty(scode, new MxInt32KeySchema(Environment, fcode, () => new NoteKey(), o));
			else if (MX.CaselessSysEqual(scode, "Parent"))
				AddProperty(scode, new MxMutableSchema(Environment, fcode, o));
			else
				ret = base.AddProperty(o);
			
			return ret;
		}

		protected override bool AddProperty(string type, string scode, SchemaEntry o)
		{
			bool ret = true;
			// Unlike the overload above, these special schemas are built without the schema entry.
			if (MX.CaselessSysEqual(scode, "key"))
				AddProperty(scode, new MxInt32KeySchema(Environment, new FieldCode(Code, scode), () => new NoteKey()));
			else if (MX.CaselessSysEqual(scode, "Parent"))
				AddProperty(scode, new MxMutableSchema(Environment, new FieldCode(Code, scode)));
			else
				ret = base.AddProperty(type, scode, o);

			return ret;
		}

		protected override bool CreateDefaultProperty(string scode)
		{
			// Only 'key' can be created on demand. Returning true tells the caller the property
			// now exists, stored under 'Key' with the lazy AddProperty.
			if (!MX.CaselessSysEqual("key", scode)) return false;
			
			AddProperty("Key", x => new MxInt32KeySchema(Environment, x, () => new NoteKey()) );
			return true;
		}
	}
	
}
