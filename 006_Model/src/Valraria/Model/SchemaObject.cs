/*
 * A metadata object describing one schema field; AssignFieldSchema links it to an MxFieldSchema
 * and sets its key from that field's FID.
 */
using System;
using System.Data.Common;

namespace Valraria.Model
{
	public class SchemaObject : MetadataObject, ISchemaObject
	{
		#region Properties
		public MxFieldSchema FieldSchema { get; protected set; }
		public bool ReadOnly;
		#endregion Properties

		#region Constructors
		public SchemaObject(SchemaSchema schema) : base(schema)
		{
		}
		
		public SchemaObject(SchemaSchema schema, MxFieldSchema fsch) : base(schema)
		{
			FieldSchema = fsch;
		}
		
		#endregion Constructors
		
		public void AssignFieldSchema(MxFieldSchema fsch)
		{
			FieldSchema = fsch;
			// A null field schema is stored, but the key is left unchanged.
			if (FieldSchema == null)
				return;
			Key.Assign(fsch.Code.FID);
		}

		#region IValue
		
		public override void CopyTo(IObject _to, IScope scope)
		{
			if (!(_to is SchemaObject to))
				throw new MxInvalidCastException(_to, Schema.ValrariaType);
			to.Schema = Schema;

			if (scope == null)
				scope = this;
			foreach (var fc in scope.GetScope())
			{
				// Nullable fields are copied even when empty; the target is given this object's
				// schema first.
				if (HasPropertyValue(fc) || Schema[fc].Nullable)
					Property<IValue>(fc).CopyTo(to.Property<IValue>(fc));
			}
		}

		public override bool Equals(MxObject o)
		{
			if (o == null)
				return false;

			// Any SchemaObject or subclass passes the type check; values are then compared by the
			// MxMultiValue base.
			if (!typeof(SchemaObject).IsAssignableFrom(o.GetType()))
				return false;
				
			return base.Equals((MxMultiValue)o);
		}
		#endregion IValue
	}
}
