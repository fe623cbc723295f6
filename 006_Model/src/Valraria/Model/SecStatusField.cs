/*
 * Holds the create, read, update and delete rights as boolean sub-properties created through its
 * SecStatusSchema. The Update overloads clear the field and then set the flags either directly or
 * by asking a security handler for the rights named in a scope. Clone copies the flags, lowering
 * any flag whose argument is false, and the getters report false for any flag that has no value.
 */
using System;
using Valraria.Model.Security;

namespace Valraria.Model
{
	/// <summary>
	/// Used to convey access security status.
	/// </summary>
	public class SecStatusField : MxMultiValue, ISecStatus
	{
		public SecStatusSchema Schema { get; protected set; }

		/// <summary>
		/// HasMetadata only checks the field, so it never builds the metadata object; the Metadata
		/// getter creates it on first use from the schema's context.
		/// </summary>
		public override bool HasMetadata { get { return _metadata != null; } }
		public override IMetadataObject Metadata
		{
			get
			{
				if (_metadata == null)
					_metadata = new MetadataObject(new MetadataSchema(Schema.AContext, new FieldCode(SecurityMgr.ObjectTypeSecStatus)));
				return _metadata;
			}
		}

		public bool CanRead
		{
			// The getter falls back to false when the property holds no value, so a cleared flag
			// reads as no access.
			get { return GetValueOrDefault<IBooleanValue, bool>(SecurityMgr.SecPropertyRead, _ => ModelHelpers.HasValue(_) ? _.Value : false); }
			internal set { Property<BooleanFieldValue>(SecurityMgr.SecPropertyRead).Value = value; }
		}
		public bool CanCreate
		{
			get { return GetValueOrDefault<IBooleanValue, bool>(SecurityMgr.SecPropertyCreate, _ => ModelHelpers.HasValue(_) ? _.Value : false); }
			internal set { Property<BooleanFieldValue>(SecurityMgr.SecPropertyCreate).Value = value; }
		}
		public bool CanUpdate
		{
			get { return GetValueOrDefault<IBooleanValue, bool>(SecurityMgr.SecPropertyUpdate, _ => ModelHelpers.HasValue(_) ? _.Value : false); }
			internal set { Property<BooleanFieldValue>(SecurityMgr.SecPropertyUpdate).Value = value; }
		}
		public bool CanDelete
		{
			get { return GetValueOrDefault<IBooleanValue, bool>(SecurityMgr.SecPropertyDelete, _ => ModelHelpers.HasValue(_) ? _.Value : false); }
			internal set { Property<BooleanFieldValue>(SecurityMgr.SecPropertyDelete).Value = value; }
		}

		public override string DisplayValue
		{
			get
			{
				// Gives the text "True" when none of create, update or delete is allowed and
				// "False" otherwise; read access does not affect it.
				var noChangeAccess = !(CanCreate || CanUpdate || CanDelete);
				return noChangeAccess.ToString();
			}
		}

		public SecStatusField(SecStatusSchema schema)
		{
			Schema = schema;
		}

		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			if (fsch == null) fsch = Schema[scode];
			return fsch.CreateObject<IValue>();
		}

#pragma warning disable CS1591
		protected override string ResolvePropertyCode(ref string fcode)
		{
			fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
			return FieldCode.ParseScode(ref fcode);
		}
#pragma warning restore CS1591

		public override bool Equals(MxMultiValue o)
		{
			if (o == null) return false;
			if (typeof(SecStatusField).IsAssignableFrom(o.GetType())) return base.Equals(o);
			return false;
		}

		public void Update(bool canCreate, bool canRead, bool canUpdate, bool canDelete)
		{
			Clear();
			CanCreate = canCreate;
			CanRead = canRead;
			CanUpdate = canUpdate;
			CanDelete = canDelete;
		}

		/// <summary>
		/// Read is always granted, and create, update and delete all follow canUpdate, so false
		/// gives read-only access.
		/// </summary>
		public void Update(bool canUpdate)
		{
			Clear();
			CanRead = true;
			CanCreate = CanUpdate = canUpdate;
			CanDelete = canUpdate;
		}

		public void Update(SecHandlerBase sh, IScope scope)
		{
			Clear();

			// With no scope, only update is checked against the handler and the other flags stay
			// cleared.
			if (scope == null)
			{
				CanUpdate = sh.CanUpdate();
				return;
			}

			foreach (string s in scope.GetScope())
			{
				// Scope codes are lower-cased first, so the matches below do not depend on case.
				string code = ModelHelpers.SysString.ToLower(s);
				switch (code)
				{
					case "create":
						CanCreate = sh.CanCreate();
						break;
					case "read":
						CanRead = sh.CanRead();
						break;
					case "update":
						CanUpdate = sh.CanUpdate();
						break;
					case "delete":
						CanDelete = sh.CanDelete();
						break;
					default:
						// A code equal to the loaded table string checks all four rights; any
						// other unknown code checks update only.
						if (code == StringTableLoader.GetString(31508))
						{
							CanCreate = sh.CanCreate();
							CanRead = sh.CanRead();
							CanUpdate = sh.CanUpdate();
							CanDelete = sh.CanDelete();
						}
						else CanUpdate = sh.CanUpdate();
						break;
				}
			}
		}

		/// <summary>
		/// Each flag is copied as is, except that a false argument forces that flag off; null or
		/// true keep it. For example, with CanRead true, read false gives false and read null gives
		/// true, so a clone can never gain a right.
		/// </summary>
		public ISecStatus Clone(bool? create, bool? read, bool? update, bool? delete)
		{
			var o = Schema.CreateObject<SecStatusField>();

			if (create == false)
			{
				if (CanCreate) o.CanCreate = false; else o.CanCreate = CanCreate;
			}
			else o.CanCreate = CanCreate;

			if (read == false && CanRead) o.CanRead = false; else o.CanRead = CanRead;

			if (update == false && CanUpdate) o.CanUpdate = false; else o.CanUpdate = CanUpdate;

			if (delete == false && CanDelete) o.CanDelete = false; else o.CanDelete = CanDelete;

			return o;
		}

		public override string ToString()
		{
			// The text is the schema's code ID, not the flag values.
			return Schema.Code.ID;
		}
	}
}
