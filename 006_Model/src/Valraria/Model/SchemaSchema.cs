/*
 * Defines the schema for objects that describe schemas. It sets its name and mode, adds the
 * _translate and _enum fields ahead of the base properties, and creates and validates SchemaObject
 * values only.
 */
using System;
using System.Linq;

namespace Valraria.Model
{
	public class SchemaSchema : MetadataSchema
	{
		/// <summary>
		/// A placeholder field schema with an empty type name that accepts every value and creates
		/// nothing.
		/// </summary>
		public class DummyQueryFieldSchema : MxFieldSchema
		{
			public override string ValrariaType
			{
				get { return String.Empty; }
			}
			
			public DummyQueryFieldSchema(IAccessContext ctx, FieldCode code = null) : base(ctx, code)
			{
			}
			
			public override bool Validate(IValue v, ref string msg) { return true; }
			
			public override T CreateObject<T>() { return default(T); }
		}
		
		public class AppliesToSchema : AppliesToEnumSchema
		{
			public AppliesToSchema(FieldCode code, string name) : base(null, code) {
				Name = name;
			}
		}
	
		public override string ValrariaType
		{
			get { return "SchemaType"; }
		}
		
		public SchemaSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			SchemaMode = true;
			Name = "Schema";
			Internal = false;
			
			// When the context holds a compatibility setting for "Schema" that ChangeCompatibility
			// rejects, the version falls back to Version_Current.
			if(ctx != null && ctx.GetCompatibility(Name, out var x))
			    if(!ChangeCompatibility(x))
				    Version = Version_Current;
		}
		
		
		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			Add(new FieldCode(Code, "_translate"),
			    c => new StringSchema(AContext, c) { Queryable = new [] { "value" }, Assignable = false },
			    propertyName);

			// _enum becomes internal once the major version reaches that of Version_1_Latest.
			Add(new FieldCode(Code, "_enum"),
			    c => new StringEnumSchema(AContext, c)
			    {
			         Internal = Version.Major >= Version_1_Latest.Major,
			         Queryable = new string[] { }, 
			         HasOption = false
		        },
			    propertyName);
			
			base.AddProperty(propertyName, includeLabels);
		}
		
		
		public override bool Validate(IValue v, ref string msg)
		{
			if(v is SchemaObject o)
    			return DoValidate(o, ref msg);
    		return false;
		}
		
		public override T CreateObject<T>()
		{
			// A request for SchemaObject, or for a type it can be assigned to, gets a new
			// SchemaObject; any other type gets default.
			if(typeof(T).IsAssignableFrom(typeof(SchemaObject)))
				return new SchemaObject(this) as T;
			return default(T);
		}
		
	}
}
