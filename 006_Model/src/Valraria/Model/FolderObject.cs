using System;
using System.Collections.Generic;

namespace Valraria.Model
{
	/// <summary>
	/// Implementation of IFolderObject.
	/// </summary>
	public class FolderObject : MxObject, IFolderObject
	{
		public FolderKey Key
		{
			// The key lives in the AutoId property, and reading it creates that property if it is
			// absent.
			get { return this.Property<FolderKey>(MinorType.AutoId); }
		} // Key


		private FolderSchema sch;

		public bool ReadOnly;

		/// <summary>
		/// Schema access.
		/// </summary>
		public FolderSchema Schema
		{
			get { return sch; }
			protected set { sch = value; }
		}

		/// <summary>
		/// Returns the display value for a folder
		/// </summary>
		public override string DisplayValue
		{
			get { return Schema.GetDisplayValue(this); }
		} // DisplayValue

		/// <summary>
		/// Make a new folder object.
		/// </summary>
		public FolderObject(FolderSchema sch)
		{
			Schema = sch;
		} // FolderObject

		public override MxKey GetKey()
		{
			return Key;
		} // GetKey

		public void ResetKey(FolderKey key)
		{
			if (key != null)
				key.CopyTo(this.Property<FolderKey>(MinorType.AutoId));
			else
				this.Property<FolderKey>(MinorType.AutoId).Clear();
		} // ResetKey

		/// <summary>
		/// Copy this object to another.
		/// </summary>
		public override void CopyTo(IObject _to, IScope scope)
		{
			FolderObject to = _to as FolderObject;
			if (!(_to is FolderObject))
				throw new MxInvalidCastException(_to, Schema.ValrariaType);

			// The target takes on this schema before copying, so its properties resolve against
			// the same field set.
			to.Schema = Schema;

			// Dance with the scope value
			IScope p = (scope != null) ? scope : this;
			foreach (var code in p.GetScope())
			{
				// only assign ones that are valid.
				if (this.HasPropertyValue(code) || Schema[code].Nullable)
				{
					this.Property<IValue>(code).CopyTo(to.Property<IValue>(code));
				}
			}
		} // CopyTo

		public override bool Equals(MxObject o)
		{
			if (o is FolderObject)
				return base.Equals((MxMultiValue)o);

			return false;
		} // Equals

		/// <summary>
		/// Create a property for this type.
		/// </summary>
		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			if (fsch == null)
			{
				fsch = Schema[scode];
				// A null result is returned, so callers must handle a missing property.
				if (fsch == null) // probably means the schema is a view.
				{
					return null;
				}
			}

			return fsch.CreateObject<IValue>();
		} // CreateProperty

		/// <summary>
		/// Returns the data in formatted string for debug traces.
		/// </summary>
		public override string ToString()
		{
			// Shows the key first, then Current, and otherwise the first property that holds a
			// value.
			if (this.HasPropertyValue(MinorType.AutoId))
				return "{" + this[MinorType.AutoId].ToString() + "}";
			// For non-standard schemas
			if (this.HasPropertyValue(MinorType.Current))
				return "{" + this[MinorType.Current].ToString() + "}";
			if (HasValue)
			{
				foreach (var key in Properties.Keys)
				{
					if (Properties[key].HasValue)
						return "{{" + key + "=" + this[key].ToString() + "}}";
				}
			}
			return "";
		} // ToString

		/// <summary>
		/// Resolve potentially user relative field codes into codes that can be used with the access layer.
		/// </summary>
		protected override string ResolvePropertyCode(ref string fcode)
		{
			// All multi-valued properties should start with our code.
			fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
			return FieldCode.ParseScode(ref fcode);
		}
	} // FolderObject
} // namespace
