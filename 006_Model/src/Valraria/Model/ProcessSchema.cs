/*
 * Defines the schemas for three object kinds: processes ("Process"), process stages ("ProStage")
 * and their setup records ("TableInfo"). All three follow one pattern. The constructor stamps
 * version 0.2 and marks the schema as an entry. CreateObject builds the matching object only when
 * the requested type can hold it. AddProperty registers each field through Add with a FieldCode
 * built from this schema's Code and a factory for the field's own schema. Validate checks the
 * object's type before handing it to DoValidate. The schemas link to each other: a process nests a
 * ProcessSetupSchema under its table info field, and a stage refers back to its process through a
 * ProcessKey.
 */
using MX = Valraria;
using MxUtil = Valraria.MxUtility;
using MxCore = Valraria.Core;
using MX18 = Valraria.v18;
using System;
using System.Linq;
namespace Valraria.Model
{
	#region ProcessSchema
	public class ProcessSchema : MxObjectSchema
	{
		public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 2);

		public override string ValrariaType { get { return "Process"; } }
		public ProcessSchema(IAccessContext ctx, FieldCode code)
			:base(ctx, code)
		{
			Version = CurrentVersion;
			Entry = true;
		}
		public override T CreateObject<T>()
		{
			// For example, T = ProcessObject or any base of it yields a new ProcessObject bound to
			// this schema. An unrelated T yields null rather than an exception.
			return typeof(T).IsAssignableFrom(typeof(ProcessObject)) ? new ProcessObject(this) as T : null;
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// Each field is registered with a lambda that receives its FieldCode, so the field
			// schema is built from that code. The key schemas also take a factory that makes the
			// matching key type.
			Add(new FieldCode(Code, _PROCESS_ID), code => new MxEntityKeySchema(_PROCESS_ID, AContext, code, c => new ProcessKey(c)), propertyName);
			// This table id field links the process to its setup record through a ProcessSetupKey
			// and is named "TableInfo_ID" explicitly.
			Add(new FieldCode(Code, _TABLE_ID), code => new MxEntityKeySchema(_TABLE_ID, AContext, code, c => new ProcessSetupKey(c)) {Name = "TableInfo_ID"}, propertyName);
			// The setup record is nested as a full ProcessSetupSchema that cannot be assigned, has
			// options and is marked internal.
			Add(new FieldCode(Code, _TABLE_INFO), code => new ProcessSetupSchema(AContext, code) {Name = _TABLE_INFO, Assignable = false, HasOption = true, Internal = true}, propertyName);
			Add(new FieldCode(Code, _DBLINK_UID), code => new StringSchema(AContext, code) {Name = _DBLINK_UID}, propertyName);
			// The imported id is given an empty Queryable list and cannot be assigned.
			Add(new FieldCode(Code, _IMPORTED_ID), code => new StringSchema(AContext, code)
			{
				Queryable = new string[0],
				Assignable = false
			}, propertyName);
			// The revision field is metadata in all three schemas: non-nullable, internal, not
			// assignable, with no resource id.
			Add(new FieldCode(Code, _REV), code => new MetadataSchema(AContext, code) {Name = _REV, ResourceId = null, Nullable = false, Assignable = false, Internal = true}, propertyName);
		}
		public override bool Validate(IValue v, ref string msg)
		{
			// A null value or a value of another type fails here without calling DoValidate and
			// leaves msg untouched. Subclasses of ProcessObject pass the type check.
			return v != null && typeof(ProcessObject).IsAssignableFrom(v.GetType()) 
				&& DoValidate(v as MxMultiValue, ref msg) ;
		}
	}

	#endregion ProcessSchema

	#region ProcessStageSchema
	public class ProcessStageSchema : MxObjectSchema
	{
		public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 2);

		public override string ValrariaType { get { return "ProStage"; } }
		public ProcessStageSchema(IAccessContext ctx, FieldCode code)
			:base(ctx, code)
		{
			Version = CurrentVersion;
			Entry = true;
		}
		public override T CreateObject<T>()
		{
			return typeof(T).IsAssignableFrom(typeof(ProcessStageObject)) ? new ProcessStageObject(this) as T : null;
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// One date context wraps the access context's date settings with IsDatabaseUtc set.
			// Both schedule fields share it, so their stored values are read as UTC.
			var dateContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };
			// The stage key is the first field and, unlike the process key, is sortable.
			Add(new FieldCode(Code, _PROCESS_STAGE_ID), code => new MxEntityKeySchema(_PROCESS_STAGE_ID, AContext, code, c => new ProcessStageKey(c)) { Sortable = true}, propertyName);
			Add(new FieldCode(Code, _TABLE_ID), code => new MxEntityKeySchema(_TABLE_ID, AContext, code, c => new ProcessStageSetupKey(c)) {Name = _TABLE_ID}, propertyName);
			Add(new FieldCode(Code, _TABLE_INFO), code => new ProcessStageSetupSchema(AContext, code) {Name = _TABLE_INFO, Assignable = false, HasOption = true, Internal = true}, propertyName);
			// The stage refers back to its owning process with the same ProcessKey factory that
			// ProcessSchema uses for its own id.
			Add(new FieldCode(Code, _PROCESS_ID), code => new MxEntityKeySchema(_PROCESS_ID, AContext, code, c => new ProcessKey(c)){Name = _PROCESS_ID}, propertyName);
			// The stage name is a MutableKeySchema, and its FieldCode also carries the extra name
			// "Value_Name".
			Add(new FieldCode(Code, _PROCESS_STAGE_NAME, new string[] {"Value_Name"}), code => new MutableKeySchema(AContext, code), propertyName);
			Add(new FieldCode(Code, _SKIP), code => new BooleanSchema(AContext, code) {Assignable = false, Sortable = true}, propertyName);
			// Schedule start and end may be null and are sortable.
			Add(new FieldCode(Code, _SCHEDULE_START), code => new DateTimeSchema(dateContext, AContext, code) {Nullable = true, Sortable = true}, propertyName);
			Add(new FieldCode(Code, _SCHEDULE_END), code => new DateTimeSchema(dateContext, AContext, code) {Nullable = true, Sortable = true}, propertyName);
			// The duration is kept at seconds precision, is read-only and has its format cleared.
			Add(new FieldCode(Code, _DURATION), code => new DurationSchema(AContext, code, DurationPrecission.Seconds) {Assignable = false, Sortable = true, Format = null}, propertyName);
			// The outcome and DB link fields cannot be assigned and have an empty Queryable list.
			Add(new FieldCode(Code, _OUTCOME), code => new StringSchema(AContext, code)
			{
				Queryable = new string[0],
				Sortable = true,
				Assignable = false
			}, propertyName);
			Add(new FieldCode(Code, _DBLINK_UID), code => new StringSchema(AContext, code)
			{
				Queryable = new string[0],
				Assignable = false
			}, propertyName);
			Add(new FieldCode(Code, _REV), code => new MetadataSchema(AContext, code) {Name = _REV, ResourceId = null, Nullable = false, Assignable = false, Internal = true}, propertyName);
		}
		public override bool Validate(IValue v, ref string msg)
		{
			return v != null && typeof(ProcessStageObject).IsAssignableFrom(v.GetType()) 
				&& DoValidate(v as MxMultiValue, ref msg) ;
		}
	}

	#endregion ProcessStageSchema

	#region ProcessSetupSchema
	public class ProcessSetupSchema : MxObjectSchema
	{
		public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 2);

		public override string ValrariaType { get { return "TableInfo"; } }
		public ProcessSetupSchema(IAccessContext ctx, FieldCode code)
			:base(ctx, code)
		{
			Version = CurrentVersion;
			Entry = true;
		}
		public override T CreateObject<T>()
		{
			return typeof(T).IsAssignableFrom(typeof(ProcessSetupObject)) ? new ProcessSetupObject(this) as T : null;
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// This is the same UTC-database date wrapper as in the stage schema; here it serves
			// the created and modified fields.
			var dateContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };
			Add(new FieldCode(Code, _TABLE_ID), code => new MxEntityKeySchema(_TABLE_ID, AContext, code, c => new ProcessSetupKey(c)) {Sortable = true}, propertyName);
			// Records which entity type the setup applies to.
			Add(new FieldCode(Code, _OBJECT_ID_FIELD), code => new EntityTypeSchema(AContext, code), propertyName);
			// The name is limited to 255 characters.
			Add(new FieldCode(Code, _NAME), code => new StringSchema(AContext, code) {MaxLength = 255, Sortable = true}, propertyName);
			Add(new FieldCode(Code, _ASSIGNABLE), code => new BooleanSchema(AContext, code) {Sortable = true}, propertyName);
			// The four audit fields apply only to "Sys-Table" and take generic resource ids. Owner
			// and modified-by are user id schemas with options.
			Add(new FieldCode(Code, _CREATED), code => new DateTimeSchema(dateContext, AContext, code) {AppliesTo = new string[] { "Sys-Table" }, ResourceId = "GENERICCREATED", Name = "GENERICCREATED", Sortable = true}, propertyName);
			Add(new FieldCode(Code, _OWNER), code => new UidSchema(AContext, code) {AppliesTo = new string[] { "Sys-Table" }, ResourceId = "GENERICOWNER", Name = _OWNER, HasOption = true, Sortable = true}, propertyName);
			Add(new FieldCode(Code, _MODIFIED), code => new DateTimeSchema(dateContext, AContext, code) {AppliesTo = new string[] { "Sys-Table" }, ResourceId = "GENERICMODIFIED", Name = _MODIFIELD, Sortable = true}, propertyName);
			Add(new FieldCode(Code, _MODIFIED_BY), code => new UidSchema(AContext, code) {AppliesTo = new string[] { "Sys-Table" }, ResourceId = "GENERICMODIFIEDBY", Name = _MODIFIELD_BY, HasOption = true, Sortable = true}, propertyName);
			// The configuration XML is a plain string with no length limit set here.
			Add(new FieldCode(Code, _CONFIG_XML), code => new StringSchema(AContext, code), propertyName);
			Add(new FieldCode(Code, _IMPORTED_ID), code => new StringSchema(AContext, code)
			{
				Queryable = new string[0],
				Assignable = false
			}, propertyName);
			Add(new FieldCode(Code, _REV), code => new MetadataSchema(AContext, code) {Name = _REV, ResourceId = null, Nullable = false, Assignable = false, Internal = true}, propertyName);
		}
		public override bool Validate(IValue v, ref string msg)
		{
			// This is the same type gate as in the other two schemas, here for ProcessSetupObject.
			return v != null && typeof(ProcessSetupObject).IsAssignableFrom(v.GetType()) 
				&& DoValidate(v as MxMultiValue, ref msg) ;
		}
	}

	#endregion ProcessSetupSchema

}
