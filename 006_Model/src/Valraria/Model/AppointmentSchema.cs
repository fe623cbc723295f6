/*
 * Describes appointment records: AddProperty registers the standard fields, then the user-defined
 * fields read through the access context, either all of them or only the one that propertyName
 * names. PreReadDynamicProperties batches the same definition reads ahead of those lookups,
 * including the type 33248 lookup for "u_s2l" and "u_hb". CreatePropertySecStatus derives each
 * field's create, read, update and delete rights from its UDF definition. Validate and
 * CreateObject tie the schema to AppointmentObject.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Valraria.Model.Access;
namespace Valraria.Model
{
	/// <summary>
	/// Schema for appointment records: standard fields plus user-defined fields, with per-field
	/// security built by CreatePropertySecStatus.
	/// </summary>
	public partial class AppointmentSchema : UdfObjectSchema
	{
		public override string ValrariaType { get { return "Appointment"; } }

		public static readonly VersionInfo Version_Current = new VersionInfo(0, 6);

		public AppointmentSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code, ClientType.Appointment)
		{
			Version = Version_Current;
			Entry = true;
		}

		///-------------------------------------------------------------------
		///<summary>get display value of the object </summary>
		///<returns>string</returns>
		///<param name="o">IAppointmentObject to get display value</param>
		///---------------------------------------------------------------------
		public string GetDisplayValue(IAppointmentObject o)
		{
			// A null object gives null, while an object without a subject gives an empty string,
			// so callers can tell the two apart.
			if (o == null)
				return null;
			if (o.HasPropertyValue("subject")) {
				return o.Property<IStringValue>("subject").Value;
			}
			return "";
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// One date context is shared by all date fields; it marks database values as UTC and
			// delegates everything else to the access context's date context.
			var dateContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };
			Add(new FieldCode(Code, "Code"), c => new KeySchema("cappt1", AContext, c, k => new AppointmentKey(k)) { ResourceId = "USR_EVT_1100", Name = "star", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "Title"), c => new StringSchema(AContext, c) { ResourceId = "USR_EVT_1101", Name = "title", MaxLength = 1024, HasOption = true }, propertyName);
			Add(new FieldCode(Code, "UID"), c => new StringSchema(AContext, c) { Name = "UID", Assignable = false, Queryable = new string[0] }, propertyName); //UID
			Add(new FieldCode(Code, "FromDate"), c => new DateTimeSchema(dateContext, AContext, c) { ResourceId = "USR_EVT_1102", Name = "fromDate", AllowDate = 1, AllowTime = 0, Sortable = true }, propertyName); //Start date
			Add(new FieldCode(Code, "ToDate"), c => new DateTimeSchema(dateContext, AContext, c) { ResourceId = "USR_EVT_1103", Name = "toDate", AllowDate = 1, AllowTime = 0 }, propertyName); //End date
			Add(new FieldCode(Code, "Scheduled"), c => new UidSchema(AContext, c) { ResourceId = "USR_EVT_1104", Name = "scheduled" }, propertyName); //Scheduled with
			Add(new FieldCode(Code, "ScheduledBy"), c => new BooleanSchema(AContext, c) { ResourceId = "USR_EVT_1105", Name = "scheduledBy" }, propertyName); //Scheduled by
			Add(new FieldCode(Code, "Type"), c => new StringSchema(AContext, c) { ResourceId = "USR_EVT_1106", Name = "type", MaxLength = 4, HasOption = true }, propertyName); //Type
			Add(new FieldCode(Code, "AccessLevel"), c => new ApptUserEnumSchema(AContext, c) { ResourceId = "USR_EVT_1600", Name = "accessLevel", HasOption = true }, propertyName); //Access
			Add(new FieldCode(Code, "AbEntryCode"), c => new AbEntryEnumSchema(AContext, c) { ResourceId = "USR_EVT_1601", Name = "abEntryCode", Nullable = true, HasOption = false }, propertyName);    //AbEntryCode
			Add(new FieldCode(Code, "LeadCode"), c => new LeadEnumSchema(AContext, c) { ResourceId = "USR_EVT_1603", Name = "leadCode", Nullable = true, HasOption = false }, propertyName);    //LeadCode
			Add(new FieldCode(Code, "locationKey"), c => new LocationSchema(AContext, c) { ResourceId = "USR_EVT_1500", Name = "location", Nullable = true, Queryable = new[] { "Active", "Deleted", "ActiveOrDeleted", "ActiveOrDeletedOrPending" }, HasOption = true }, propertyName);   //Where
			Add(new FieldCode(Code, "resourceKey"), c => new ResourceEnumSchema(AContext, c) { ResourceId = "USR_EVT_1501", Name = "resource", Nullable = true, Queryable = new[] { "Active", "Deleted", "ActiveOrDeleted", "ActiveOrDeletedOrPending" }, HasOption=true }, propertyName);  //Resource
			Add(new FieldCode(Code, "Recurrence"), c => new RecurringPatternSchema(AContext, c) { ResourceId = "USR_EVT_1502", Name = "recurrence" }, propertyName);
			Add(new FieldCode(Code, "Category"), c => new StringSchema(AContext, c) { ResourceId = "USR_EVT_1503", Name = "category", MaxLength = 8192 }, propertyName);
			Add(new FieldCode(Code, "SecStatus"), c => new ApptSecStatusSchema(AContext, c) { Name = "secStatus", Assignable = false }, propertyName);
			Add(new FieldCode(Code, "ActionPlan"), c => new ActionPlanSchema(AContext, c) { ResourceId = "USR_EVT_1504", Name = "actionPlan" }, propertyName);
			Add(new FieldCode(Code, "Contact1"), c => new MutableKeySchema(AContext, c) { Name = "contact1", Nullable = true, AllowedTargets = new[] { "Contact1" } }, propertyName);
			Add(new FieldCode(Code, "Object"), c => new MutableObjectSchema(AContext, c) { ResourceId = "USR_EVT_1413", Name = "object", Nullable = true, Assignable = false, AllowedTargets = new[] { "Contact1", "Contact2", "Lead", "Company", "Group", "Location", "Resource" } }, propertyName);
			Add(new FieldCode(Code, "NGUser"), c => new UidSchema(AContext, c) { ResourceId = "USR_EVT_1500", Name = "ngUser", Sortable = false, AppliesTo = new[] { "BAUserInfo" } }, propertyName); //user
			// NGCreatedOn allows only the four comparison queries and, like NGUser, applies only
			// to "BAUserInfo".
			Add(new FieldCode(Code, "NGCreatedOn"), c => new DateTimeSchema(dateContext, AContext, c) { ResourceId = "USR_EVT_1501", Name = "createdOn", Nullable = true, Queryable = new[] { "Greater", "Less", "GreaterOrEqual", "LessOrEqual" },  Sortable = false, AppliesTo = new[] { "BAUserInfo" } }, propertyName); //user create date/time


			// Scan user defined fields.
			if (propertyName != null && propertyName.IndexOf("u_") >= 0) {
				switch (propertyName.ToSysLower()) {
					case "u_appointment":	propertyName = UdfDefinitionRecord.TypeId2Code(60025); break;
					case "u_activity":		propertyName = UdfDefinitionRecord.TypeId2Code(60028); break;
				}
			}

			// Registers one definition. Types 60025 and 60028 get fixed resource IDs and the names
			// "udfAppointment" and "udfActivity", and every other type goes through
			// AddUdfProperty. A null record adds nothing.
			var define = new Action<UdfDefinitionRecord>(r =>
			{	if (r == null)
					return;
				int typeId = r.TypeId;
				if (typeId == 60025) {
					Add(new UdfFieldCode(Code, "USR_EVT_1700", r), c => {
						var fld = CreateUdfProperty(c, r);
						fld.ResourceId = "USR_EVT_1700";
						fld.Name = "udfAppointment";
						return fld;
					}, propertyName);
				}
				else if (typeId == 60028) {
					Add(new UdfFieldCode(Code, "USR_EVT_1701", r), c => {
						var fld = CreateUdfProperty(c, r);
						fld.ResourceId = "USR_EVT_1701";
						fld.Name = "udfActivity";
						return fld;
					}, propertyName);
				}
				else {
					AddUdfProperty(propertyName, r);
				}
			});

			// With no propertyName, every definition that Read returns for this client type and
			// the two type IDs is registered.
			if (propertyName == null) {
				foreach (var r in AContext.UdfDefinitionAccess.Read((int)clientType, new[] { 60025, 60028 }))
					define(r);
			}
			else if (ModelHelpers.SysString.Contains(propertyName, "u_") || UdfDefinitionRecord.IsUdfCode(propertyName)) {
				// An alias mapped above arrives as its type code. These two codes are looked up
				// under type 33248 rather than this schema's client type.
				if (propertyName == "u_s2l" || propertyName == "u_hb")
					define(AContext.UdfDefinitionAccess.ReadByCode(33248, propertyName));
				else
					define(AContext.UdfDefinitionAccess.ReadByCode((int)clientType, propertyName));
			}
		}

		internal override ISecStatus CreatePropertySecStatus(SecStatusSchema schema, MxFieldSchema fld, ISecStatus secStatus) {
			var secstatus = schema.CreateObject<SecStatus2LvlField>();

			// A standard field with no UDF definition gets its rights from Assignable alone.
			if (fld.UdfDefinition == null) {
				secstatus.Update(fld.Assignable);
				return secstatus;
			}

			// For a system UDF, create, read and update are granted but delete is not, and only
			// with the AllowModifySystemUdfs privilege. Without it, the status is returned as
			// CreateObject built it.
			if (fld.UdfDefinition.IsSystemUdf) {
				if (AContext.Security.Privilege.AllowModifySystemUdfs)
					secstatus.Update(true, true, true, false);
				return secstatus;
			}

			// Any other user-defined field asks the UDF setup handler for each right, in the order
			// create, read, update, delete.
			secstatus.Update(AContext.Security.UdfSetupHandler.CanCreate(fld.UdfDefinition), AContext.Security.UdfSetupHandler.CanRead(fld.UdfDefinition), AContext.Security.UdfSetupHandler.CanUpdate(fld.UdfDefinition), AContext.Security.UdfSetupHandler.CanDelete(fld.UdfDefinition));

			return secstatus;
		}

		public override void PreReadDynamicProperties(IEnumerable<string> scodes)
		{
			// A null scodes list reads all definitions for the two type IDs; otherwise only the
			// named codes are pre-read.
			HashSet<string> udfDefinitions = null;
			if (scodes != null) {
				udfDefinitions = new HashSet<string>();
				foreach (var scode in scodes) {
					// Codes containing an underscore are collected as they are.
					if (scode.IndexOf("_") >= 0) {
						udfDefinitions.Add(scode);
						continue;
					}
					switch (scode.ToSysLower()) {
						case "u_appointment":
							udfDefinitions.Add(UdfDefinitionRecord.TypeId2Code(60025));
							break;
						case "u_activity":
							udfDefinitions.Add(UdfDefinitionRecord.TypeId2Code(60028));
							break;
					}
				}
				// "u_s2l" and "u_hb" are pre-read under type 33248 to match the lookup in
				// AddProperty. They stay in the set, so they are also included in the read under
				// this client type.
				var userFieldsApptActivity = udfDefinitions.Where(x => x == "u_s2l" || x == "u_hb");
				if (userFieldsApptActivity.Count() > 0)
					AContext.UdfDefinitionAccess.PreReadByCode(33248, userFieldsApptActivity);
				if (udfDefinitions.Count > 0)
					AContext.UdfDefinitionAccess.PreReadByCode((int)clientType, udfDefinitions);
			} else {
				AContext.UdfDefinitionAccess.Read((int)clientType, new[] { 60025, 60028 });
			}
		}

		public override List<string> GetAppliesTo(int clientType) {
			var appliesTo = new List<string>();

			// Bit 128 of clientType selects appointments; for example, 130 gives
			// ["AppointmentObject"], and 2 gives an empty list.
			if ((clientType & 128) != 0)
				appliesTo.Add("AppointmentObject");

			return appliesTo;
		}
		public override bool Validate(IValue v, ref string msg)
		{
			// Any other value, including null, fails without reaching DoValidate and leaves msg
			// unchanged.
			if (v is AppointmentObject == false)
				return false;

			return DoValidate(v as MxMultiValue, ref msg);
		}
		public override T CreateObject<T>()
		{
			// T may be IAppointmentObject, AppointmentObject or any type either one converts to,
			// such as object; any other T, for example string, gets null.
			if (typeof(T).IsAssignableFrom(typeof(IAppointmentObject)))
				return new AppointmentObject(this) as T;
			else if (typeof(T).IsAssignableFrom(typeof(AppointmentObject)))
				return new AppointmentObject(this) as T;
			else
				return null;
		}
	}
}
