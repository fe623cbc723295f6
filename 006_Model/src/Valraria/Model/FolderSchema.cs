/*
 * Defines the folder object schema: how a folder's version is chosen, which fields it has, and how
 * folder values are shown, checked and created. The constructor asks the access context for a
 * stored compatibility version. If ChangeCompatibility accepts that version, the schema keeps it;
 * otherwise it uses Version_Current. AddProperty reads that Version, so it registers some fields
 * only when the major version is below Version_1_Latest's.
 */
using System;
using System.Linq;
using Valraria.Authentication;
using Valraria.Data;

namespace Valraria.Model
{
	/// <summary>
	/// Folder definitions for objects allows sorting
	/// </summary>
	public partial class FolderSchema : MxObjectSchema
	{
		/// <summary>
		/// GetObjectType
		/// </summary>
		/// <value></value>
		public override string ValrariaType { get { return "Folder"; } }

		/// <summary>
		/// Current Version
		/// </summary>
		static public readonly VersionInfo Version_Current = new VersionInfo(0, 2);

		/// <summary>
		/// Latest Version 1 compatibility
		/// </summary>
		static public readonly VersionInfo Version_1_Latest = new VersionInfo(1, 1, true);

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="code"></param>
		public FolderSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code, code.ID)
		{
			// With no context there is no compatibility lookup, so the schema falls to
			// Version_Current at the end.
			if (ctx != null)
			{
				VersionInfo infoc;
				if (ctx.GetCompatibility(ValrariaType, out infoc))
				{
					// When ChangeCompatibility accepts the version, Version keeps whatever it set,
					// for example 1.0 when the stored version is 1.0. Otherwise Version becomes
					// Version_Current (0.2).
					if (ChangeCompatibility(infoc))
					{
						Entry = true;
						return;
					}
					Version = Version_Current;
					Entry = true;
					return;
				}
				Version = Version_Current;
				Entry = true;
				return;
			}
			Version = Version_Current;
			Entry = true;
		}

		/// <summary>
		/// Format Folder.Property() property list
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="includeLabels"></param>
		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			UdfSetupFolder data = new UdfSetupFolder();
			if (includeLabels)
			{
				data.SetFieldLabels(AContext.AddressBookKey, AContext.CurrentUserId);
			}
			Add(new FieldCode(Code, "__id"), (fieldCode) => new MxInt32KeySchema("Folder ID", AContext, fieldCode, (keySchema) => { return new FolderKey(keySchema); }), propertyName);
			Add(new FieldCode(Code, "foldtype"), (fieldCode) =>
			{
				var s = new Valraria.Model.MetadataSchema.AppliesToEnumSchema(AContext, fieldCode);
				s.Queryable = new[] { StringTable.Lookup(18245), StringTable.Lookup(18253), StringTable.Lookup(9131) };
				return s;
			}, propertyName);
			Add(new FieldCode(Code, "foldname"), (fieldCode) => new StringSchema(AContext, fieldCode) { ResourceId = "SS_SFCRT_ENT_FOLD_NAME", Name = "foldname", MaxLength = 79 }, propertyName);
			Add(new FieldCode(Code, "foldfolder"), (fieldCode) => new StringSchema(AContext, fieldCode), propertyName);
			Add(new FieldCode(Code, "foldentid", new[] { "foldid" }) { MaxID = "foldid" }, (fieldCode) => new MxInt32KeySchema("Folder ID", AContext, fieldCode, (keySchema) => { return new FolderKey(keySchema); }) { Nullable = true }, propertyName);
			Add(new FieldCode(Code, "__owner"), (fieldCode) => new UidSchema(AContext, fieldCode) { ResourceId = "SS_SFCRT_ENT_FOLD_OWNER", Name = "foldname", HasOption = true }, propertyName);
			Add(new FieldCode(Code, "foldcrdate"), (fieldCode) => new DateTimeSchema(AContext.DateTimeContext, AContext, fieldCode) { ResourceId = "SS_SFCRT_ENT_FOLD_CREATED", Name = "foldcrtdate" }, propertyName);
			Add(new FieldCode(Code, "foldshareadmin"), (fieldCode) => new BooleanSchema(AContext, fieldCode) { ResourceId = "SS_SFX_CNC_SHARE_FOLDER", Name = "foldshareadmin" }, propertyName);
			Add(new FieldCode(Code, "foldorder")
			{
				MaxID = "__id"
			}, (fieldCode) =>
			{
				CustomSortSchema c = new CustomSortSchema(AContext, fieldCode);
				c.ResourceId = "SS_SFX_SFL_S_CUSTOM";
				c.Internal = true;
				c.Name = "foldorder";
				c.Queryable = new string[0];
				return c;
			}, propertyName);
			// These two fields exist only for major-0 schemas. With Version_Current (0.2) the
			// major is 0, below 1, so they are added; a schema switched to any 1.x version leaves
			// them out.
			if (Version.Major < Version_1_Latest.Major)
			{
				Add(new FieldCode(Code, StringTable.Lookup(32062)), (fieldCode) => new BooleanSchema(AContext, fieldCode) { Assignable = false }, propertyName);
				Add(new FieldCode(Code, "attrib"), (fieldCode) => new AttributesSchema(AContext, fieldCode) { Internal = true }, propertyName);
			}
			// __version is added for every version, but it is Internal only on major-0 schemas. On
			// 1.x schemas it is exposed.
			Add(new FieldCode(Code, "__version"), (fieldcode) => new StringSchema(AContext, fieldcode) { MaxLength = 255, Nullable = true, Queryable = new[] { StringTable.Lookup(18245), StringTable.Lookup(18253) }, Sortable = true, Internal = Version.Major < Version_1_Latest.Major }, propertyName);
			Add(new FieldCode(Code, "osql"), (fieldCode) => new StringSchema(AContext, fieldCode) { Queryable = new string[0], Assignable = false }, propertyName);
		}

		/// <summary>
		/// Return Display Value of Object
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public string GetDisplayValue(IFolderObject o)
		{
			// A null object gives null, and an object without a foldname value gives an empty
			// string, so callers can tell the two cases apart.
			if (o != null)
			{
				if (o.HasPropertyValue("foldname"))
				{
					return ((IMultiValue)o).Property<IStringValue>("foldname").Value;
				}
				return "";
			}
			return null;
		}

		/// <summary>
		/// Call to validate remote message
		/// </summary>
		/// <param name="v"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		public override bool Validate(IValue v, ref string msg)
		{
			if (v != null)
			{
				// The check uses the runtime type, so subclasses of FolderObject pass too. Any
				// other IValue, like null, returns false without calling DoValidate.
				if (typeof(FolderObject).IsAssignableFrom(v.GetType()))
				{
					return DoValidate(v as MxMultiValue, ref msg);
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Folder Object
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public override T CreateObject<T>()
		{
			// T must be a type a FolderObject can be assigned to, such as FolderObject itself or
			// one of its base types or interfaces. For any other T, default(T) is returned instead
			// of a new object.
			if (typeof(T).IsAssignableFrom(typeof(FolderObject)))
			{
				return new FolderObject(this) as T;
			}
			return default(T);
		}

		/// <summary>
		/// Changes the Compatibility versions against a version for the main object
		/// </summary>
		/// <param name="vinfo"></param>
		/// <returns></returns>
		public override bool ChangeCompatibility(VersionInfo vinfo)
		{
			// Any version whose major is 1 is accepted as given and reported as accepted, for
			// example 1.0 or 1.1. Other majors are left to the base class to decide.
			if (vinfo.Major == Version_1_Latest.Major)
			{
				Version = vinfo;
				return true;
			}
			return base.ChangeCompatibility(vinfo);
		}
	}

}
