/*
 * Describes the field layout of lead records and the rules around it, as one part of a partial
 * schema class built on UdfObjectSchema. The constructor picks a schema version, either the one
 * the access context reports as compatible or 0.7. That version later decides which status and
 * process fields AddProperty registers. AddProperty registers the built-in fields and then
 * user-defined fields read through the context's UdfDefinitionAccess. SysName2Code turns alias
 * names into definition codes for both AddProperty and PreReadDynamicProperties. The remaining
 * overrides supply security status, validation, display text, mandatory rules, label filters and
 * the applies-to tag that every field carries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Valraria.Model.Access;
using Valraria.Model.Query;

namespace Valraria.Model
{
	public partial class LeadSchema : UdfObjectSchema
	{
		/// <summary>
		/// Compares a requested version against Version_1_Latest when their majors match: a newer
		/// minor returns -2, an equal minor 0 and an older minor 1. Against 1.1, the inputs 1.2,
		/// 1.1 and 1.0 give -2, 0 and 1. Any other major, including 0.7, is decided by the base
		/// class.
		/// </summary>
		public override int CheckCompatibility(VersionInfo vinfo)
		{

			short major = vinfo.Major;
			short major2 = LeadSchema.Version_1_Latest.Major;
			if (major == major2)
			{
				if (LeadSchema.Version_1_Latest.Minor < vinfo.Minor)
				{
					return -2;
				}
				// Reached only when vinfo.Minor is not greater, so this test is true exactly when
				// the two minors are equal.
				if (LeadSchema.Version_1_Latest.Minor <= vinfo.Minor)
				{
					return 0;
				}
				return 1;
			}
			return base.CheckCompatibility(vinfo);
		}

		/// <summary>
		/// Fallback version the constructor sets when no compatible version is obtained; its major
		/// of 0 selects the older status and process fields in AddProperty.
		/// </summary>
		public static VersionInfo Version_Current = new VersionInfo(0, 7);
		/// <summary>
		/// Newest version of the 1.x line; for major 1, CheckCompatibility and ChangeCompatibility
		/// compare only against this value.
		/// </summary>
		public static VersionInfo Version_1_Latest = new VersionInfo(1, 1);

		/// <summary>
		/// Adopts vinfo as this schema's Version when it is a 1.x version no newer than 1.1. For
		/// example, 1.0 or 1.1 returns true, while 1.2 returns false and leaves Version unchanged.
		/// Other majors go to the base class.
		/// </summary>
		public override bool ChangeCompatibility(VersionInfo vinfo)
		{
			short major = LeadSchema.Version_1_Latest.Major;
			short major2 = vinfo.Major;
			if (major == major2)
			{
				if (LeadSchema.Version_1_Latest.Minor >= vinfo.Minor)
				{
					this.Version = vinfo;
					return true;
				}
				return false;
			}
			return base.ChangeCompatibility(vinfo);
		}

		/// <summary>
		/// Yields 0.7 first and 1.1 second, reading the static fields at the time of enumeration.
		/// </summary>
		public override IEnumerable<VersionInfo> GetSupportedVersions()
		{
			yield return LeadSchema.Version_Current;
			yield return LeadSchema.Version_1_Latest;
			yield break;
		}

		/// <summary>
		/// Type name the constructor passes to the access context when it asks for a compatible
		/// version.
		/// </summary>
		public override string ValrariaType
		{
			get { return "Leads"; }
		}

		/// <summary>
		/// Both paths end with Entry true and DefaultEntry false. The early return only skips
		/// overwriting the version that ChangeCompatibility has already stored.
		/// </summary>
		public LeadSchema(IAccessContext ctx, FieldCode code, ClientType ctype = ClientType.Lead) : base(ctx, code, ctype)
		{
			if (ctx != null)
			{
				VersionInfo vinfo;
				if (ctx.GetCompatibility(this.ValrariaType, out vinfo))
				{
					if (this.ChangeCompatibility(vinfo))
					{
						this.DefaultEntry = false;
						this.Entry = true;
						return;
					}
				}
			}
			// Reached when ctx is null, when the context reports no compatible version, or when
			// ChangeCompatibility refuses the reported one, so the schema falls back to 0.7.
			this.Version = LeadSchema.Version_Current;
			this.DefaultEntry = false;
			this.Entry = true;
		}

		/// <summary>
		/// Returns a new LeadObject bound to this schema when T is LeadObject or a type it can be
		/// assigned to; any other T yields default(T).
		/// </summary>
		public override T CreateObject<T>()
		{
			if (typeof(T).IsAssignableFrom(typeof(LeadObject)))
			{
				return new LeadObject(this) as T;
			}
			return default(T);
		}

		/// <summary>
		/// Builds the record-level status from the SecurityStatus field's schema, copying the
		/// create, read, update and delete answers from the security context's lead handler.
		/// </summary>
		internal override ISecStatus GetDefaultSecStatus()
		{
			var sec = this["SecurityStatus"].CreateObject<SecStatus2LvlField>();
			sec.CanCreate = AContext.Security.LeadHandler.CanCreate();
			sec.CanRead = AContext.Security.LeadHandler.CanRead();
			sec.CanUpdate = AContext.Security.LeadHandler.CanUpdate();
			sec.CanDelete = AContext.Security.LeadHandler.CanDelete();
			return sec;
		}

		/// <summary>
		/// Only the OwnerRefuid field gets special handling; every other field is passed to the
		/// base class.
		/// </summary>
		internal override ISecStatus CreatePropertySecStatus(SecStatusSchema schema, MxFieldSchema fieldschema, ISecStatus defaultst, IMultiValue storedstate)
		{
			if (fieldschema.Code.Any("OwnerRefuid"))
			{
				// Users with ImGod or the SalesManager role keep the default status for the owner
				// field.
				if (!this.AContext.ImGod && !(this.AContext.Security.Role.SalesManager))
				{
					// When a stored owner exists and is not the current user, a clone built with
					// Clone(null, null, false, false) is returned instead of the default. A record
					// with no stored owner keeps the default.
					if (storedstate.HasPropertyValue("OwnerRefuid"))
					{
						var owneruid = storedstate.Property<UidKey>("OwnerRefuid");
						if (!this.AContext.Security.IsMe(owneruid.Uid))
						{
							ISecStatus clone = defaultst.Clone(null, null, false, false);
							return clone;
						}
					}
				}
				return defaultst;
			}
			return base.CreatePropertySecStatus(schema, fieldschema, defaultst, storedstate);
		}

		/// <summary>
		/// Convenience overload that discards the definition records returned by the full overload.
		/// </summary>
		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			IEnumerable<UdfDefinitionRecord> record;
			AddProperty(propertyName, includeLabels, out record);
		}

        /// <summary>
        /// Registers each built-in field through Add, passing a factory lambda and propertyName,
        /// then adds user-defined fields. definitionRecords stays null unless propertyName is null;
        /// in that case it receives every definition read for this client type.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels, out IEnumerable<UdfDefinitionRecord> definitionRecords)
        {
            definitionRecords = null;
            // One wrapper over the context's date and time handling, marked IsDatabaseUtc, is
            // shared by every DateTimeSchema field below, so their stored values are treated as
            // UTC.
            var DateTimeContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true }; ;
            // The first two key fields share a name and a resource id but have opposite Internal
            // flags, so DefaultEntry decides which of the two is internal.
            Add(new FieldCode(Code, StringTable.GetString(16533)), c => new MxEntityKeySchema(StringTable.GetString(64356), AContext, c, s => new LeadKey(s)) { Name = StringTable.GetString(18358), ResourceId = StringTable.GetString(64364), Sortable = true, Internal = DefaultEntry, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(29313)), c => new UidKeySchema(AContext, c, s => new UidKey(s)) { Name = StringTable.GetString(18358), ResourceId = StringTable.GetString(64364), Sortable = false, Internal = !DefaultEntry, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(12221)), c => new StringSchema(AContext, c) { Name = StringTable.GetString(16751), MaxLength = 79, ResourceId = "Leads.FirstName", HasOption = true, Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(12166)), c => new StringSchema(AContext, c) { Name = StringTable.GetString(51986), MaxLength = 39, ResourceId = "Leads.LastName", HasOption = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(12163)), c => new StringSchema(AContext, c) { Name = StringTable.GetString(52017), MaxLength = 79, ResourceId = "Leads.Company", Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(12181)), c => new StringSchema(AContext, c) { Name = StringTable.GetString(51934), MaxLength = 39, ResourceId = "Leads.Department", Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(12184)), c => new StringSchema(AContext, c) { Name = StringTable.GetString(51962), MaxLength = 79, ResourceId = "Leads.JobTitle", Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "Status"), c => new StringSchema(AContext, c) { Name = "Status", MaxLength = 79, ResourceId = "Leads.Status", HasOption = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "Source"), c => new StringSchema(AContext, c) { Name = "Source", MaxLength = 79, ResourceId = "Leads.Source", HasOption = true, Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(11533)), c => new EmailSchema(AContext, c, EntityType.Lead, 0) { Name = StringTable.GetString(11335), ResourceId = StringTable.GetString(51701), Nullable = false, HasOption = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(64487)), c => new StringSchema(AContext, c) { Name = StringTable.GetString(64487), ResourceId = StringTable.GetString(64252), MaxLength = 255, AppliesTo = new string[] { "R:01" } }, propertyName);
            // The version chosen in the constructor picks the status schema for the same field
            // code: 1.x gets LeadStatusSchemaV1, and 0.7 gets LeadStatusSchema.
            if (this.Version.Major >= 1)
            {
                Add(new FieldCode(Code, "LeadStatusRefUidForProcess"), c => new LeadStatusSchemaV1(AContext, c) { Name = "LeadStatusRefUidForProcess", ResourceId = "Leads.LeadStsRefID4Process", Queryable = new string[] { "E", "L", "R", "S" }, Sortable = true, HasOption = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            }
            else
            {
                Add(new FieldCode(Code, "LeadStatusRefUidForProcess"), c => new LeadStatusSchema(AContext, c) { Name = "LeadStatusRefUidForProcess", ResourceId = "Leads.LeadStsRefID4Process", Queryable = new string[] { "E", "L", "R", "S" }, Sortable = true, HasOption = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            }
            // The owner field is nullable. It is also the field whose mandatory rule
            // GetMandatoryRule blanks and whose security CreatePropertySecStatus adjusts per
            // record.
            Add(new FieldCode(Code, "OwnerRefuid"), c => new UidSchema(AContext, c) { Name = StringTable.GetString(29435), ResourceId = StringTable.GetString(64157), HasOption = true, Nullable = true, Aggregatable = new string[] { "COUNT" }, Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "Address"), c => new AddressSchema(AContext, c) { Name = "Address", ResourceId = "SysNames.BusAddress", Entry = false, Queryable = new string[] { }, Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "LastModifiedOn"), c => new UidSchema(AContext, c) { Name = "LastModifiedOn", ResourceId = "Leads.LastModifiedOn", Aggregatable = new string[] { "COUNT" }, Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17713)), c => new DateTimeSchema(DateTimeContext, AContext, c) { Name = StringTable.GetString(31616), ResourceId = "Leads.LastModifiedAt", Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17606)), c => new UidSchema(AContext, c) { Name = StringTable.GetString(31663), ResourceId = "Leads.CreatedBy", Aggregatable = new string[] { "COUNT" }, Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17609)), c => new DateTimeSchema(DateTimeContext, AContext, c) { Name = StringTable.GetString(31562), ResourceId = "Leads.CreatedOn", Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8978)), c =>
            {
                return new PhoneSchema(AContext, c, EntityType.Lead, 0) { Name = StringTable.GetString(51740), ResourceId = "Leads.BusPhone", AppliesTo = new string[] { "R:01" } };
            }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8985)), c =>
            {
                return new PhoneSchema(AContext, c, EntityType.Lead, 1) { Name = StringTable.GetString(51767), ResourceId = "Leads.BusFax", AppliesTo = new string[] { "R:01" } };
            }, propertyName);
            Add(new FieldCode(Code, "SecurityStatus"), s => new SecStatus2LvlSchema(AContext, s) { Name = "SecStatus", ResourceId = "Search.SecStatus", Assignable = false, Queryable = new string[] { }, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "AccountAssociationId"), s => new StringSchema(AContext, s) { Queryable = new string[] { }, Name = "Ref.Assoc", Assignable = false, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(11270)), s => new StringSchema(AContext, s) { Queryable = new string[] { }, Name = "Ref.AssocDesc", MaxLength = 60, Assignable = false, ResourceId = "Leads.AssociationDescription", AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "AccountRefUid"), c => new MxEntityKeySchema("AccountRefUid", AContext, c, s => new AbEntryKey(s)) { Name = "AccountRefUid", Nullable = true, ResourceId = "Leads.AccountRefUid", Queryable = new string[] { "E", "L", "R", "S" }, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "OpportunityRefUid"), c => new MxEntityKeySchema("OpportunityRefUid", AContext, c, s => new OpportunityKey(s)) { Name = "OpportunityRefUid", Nullable = true, ResourceId = "Leads.OpportunityRefUid", Queryable = new string[] { "E", "L", "R", "S" }, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "ContactRefUid"), c => new MxEntityKeySchema("AccountRefUid", AContext, c, s => new AbEntryKey(s)) { Name = StringTable.GetString(54715), Nullable = true, ResourceId = "Leads.ContactRefUid", Queryable = new string[] { "E", "R" }, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(54715)), c => { return new AbEntrySchema(AContext, c, ClientType.AbEntry) { Name = StringTable.GetString(54715), Nullable = true, Queryable = new string[] { }, Assignable = false, ResourceId = "Leads.SyncOptionsBitfield", HasOption = true, AppliesTo = new string[] { "R:01" } }; }, propertyName);
            Add(new FieldCode(Code, "AnticipatedCloseDate", new string[] { StringTable.GetString(64495) }), c => new DateTimeSchema(DateTimeContext, AContext, c) { Name = "AnticipatedClosing", Nullable = true, ResourceId = "Leads.AnticipatedCloseDate", Sortable = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            // The duration factory looks up, through GetProperty, the field registered above with
            // StringTable.GetString(17713), so that registration has to stay ahead of this one.
            // The as-cast yields null if the lookup returns some other schema type.
            Add(new FieldCode(Code, "TimebasedActionTimer"), c => new DurationSchema(AContext, c, GetProperty(StringTable.GetString(17713)) as DateTimeSchema, DurationPrecission.Seconds) { Name = "TimebasedActionTimer", Queryable = new string[] { "E", "L", StringTable.GetString(31430), StringTable.GetString(31426), StringTable.GetString(31438), StringTable.GetString(31434), StringTable.GetString(31543), StringTable.GetString(31550) }, ResourceId = "Leads.TimebasedActionTimer", Assignable = false, Sortable = true, Internal = DefaultEntry, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "sysMetadata"), c => new MetadataSchema(AContext, c) { Name = "sysMetadata", ResourceId = null, Nullable = false, Assignable = false, Internal = true, AppliesTo = new string[] { "R:01" } }, propertyName);
            Add(new FieldCode(Code, "ProcessRefUid"), c => new MxEntityKeySchema("ProcessRefUid", AContext, c, s => new ProcessSetupKey(s)) { Name = StringTable.GetString(24878), Nullable = true, ResourceId = "Leads.ProcessRefUid", HasOption = false, AppliesTo = new string[] { "R:01" } }, propertyName);
            // Below major 1, process and stage are exposed through ProcessSchema and
            // ProcessStageSchema. From major 1 on, the setup schemas and key fields in the block
            // further down take their place.
            if (this.Version.Major < 1)
            {
                Add(new FieldCode(Code, StringTable.GetString(16599)), c => new ProcessSchema(AContext, c) { Name = StringTable.GetString(16599), Nullable = true, ResourceId = "Leads.Process", HasOption = true, Assignable = false, Queryable = new string[] { }, AppliesTo = new string[] { "R:01" } }, propertyName);
            }
            Add(new FieldCode(Code, "ProcessStageRefUid"), c => new MxEntityKeySchema("ProcessStageRefUid", AContext, c, s => new ProcessStageSetupKey(s)) { Name = StringTable.GetString(63862), Nullable = true, ResourceId = "Leads.ProcessStageRefUid", HasOption = false, AppliesTo = new string[] { "R:01" } }, propertyName);
            if (this.Version.Major < 1)
            {
                Add(new FieldCode(Code, "ProcessStage", new string[] { StringTable.GetString(16607) }), c => new ProcessStageSchema(AContext, c) { Name = "Stage", Nullable = true, ResourceId = "Leads.ProcessStage", HasOption = true, Assignable = false, Queryable = new string[] { }, AppliesTo = new string[] { "R:01" } }, propertyName);
            }
            if (this.Version.Major >= 1)
            {
                Add(new FieldCode(Code, "LeadStatusRefUidForProcessV1"), c => new ProcessSetupSchema(AContext, c) { Name = StringTable.GetString(16599), Nullable = true, ResourceId = "Leads.Process", HasOption = true, Assignable = false, Queryable = new string[] { }, AppliesTo = new string[] { "R:01" } }, propertyName);
                Add(new FieldCode(Code, "ProcessStageSetup"), c => new ProcessStageSetupSchema(AContext, c) { Name = "Stage", Nullable = true, ResourceId = "Leads.ProcessStage", HasOption = true, Assignable = false, Queryable = new string[] { }, AppliesTo = new string[] { "R:01" } }, propertyName);
                Add(new FieldCode(Code, StringTable.GetString(26453)), c => new MxEntityKeySchema(StringTable.GetString(26453), AContext, c, s => new ProcessKey(s)) { Name = StringTable.GetString(24878), Nullable = true, Assignable = false, ResourceId = StringTable.GetString(63791), HasOption = false, Queryable = new string[] { }, AppliesTo = new string[] { "R:01" } }, propertyName);
                Add(new FieldCode(Code, StringTable.GetString(26379)), c => new MxEntityKeySchema(StringTable.GetString(26379), AContext, c, s => new ProcessStageKey(s)) { Name = StringTable.GetString(63862), Nullable = true, Assignable = false, ResourceId = StringTable.GetString(63684), HasOption = false, Queryable = new string[] { }, AppliesTo = new string[] { "R:01" } }, propertyName);
            }
            // The access field is nullable only when DefaultEntry is true. Its two sub-fields get
            // their names and resource ids after construction, through the schema's indexer.
            Add(new FieldCode(Code, StringTable.GetString(29978)), c =>
            {
                var access = new SecAccess2LvlSchema(AContext, c) { Nullable = DefaultEntry, Multi = false, Queryable = new string[] { }, AppliesTo = new string[] { "R:01" } };
                access[StringTable.GetString(53344)].ResourceId = StringTable.GetString(63710);
                access[StringTable.GetString(53344)].Name = StringTable.GetString(51452);
                access[StringTable.GetString(54899)].ResourceId = StringTable.GetString(63725);
                access[StringTable.GetString(54899)].Name = StringTable.GetString(51359);
                return access;
            }, propertyName);

            // Maps one definition record to a field by its TypeId. Two pairs of ids go to the
            // dropdown and bitmask branches, another pair gives a radio field, a single id gives
            // an internal HyperlinkSchema, and any other id goes to AddUdfProperty. A null record
            // adds nothing.
            var addDefRecords = new Action<UdfDefinitionRecord>(d => {
                if (d == null)
                {
                    return;
                }
                switch (d.TypeId)
                {
                    case 57997:
                    case 60070:
                        Add(new UdfFieldCode(Code, d, "UDFDropdown"), c =>
                        {
                            return CreateUdfProperty(c, d);
                        }, propertyName);
                        break;
                    case 57993:
                    case 60071:
                        {
                            Add(new UdfFieldCode(Code, d, "UDFBitmask"), c =>
                            {
                                // Bitmask values get a lower bound of zero on top of the schema
                                // that CreateUdfProperty builds.
                                var n = CreateUdfProperty(c, d) as NumericSchema;
                                n.MinValue = 0.0;
                                return n;
                            }, propertyName);
                        }
                        break;
                    case 57994:
                    case 60072:
                        Add(new UdfFieldCode(Code, d, "UDFRadio"), c => CreateUdfProperty(c, d) as StringEnumSchema, propertyName);
                        break;
                    case 60073:
                        {
                            Add(new UdfFieldCode(Code, "UDFCheckbox", d), c => { return new HyperlinkSchema(AContext, c, d) { ResourceId = "Leads.UDFHyperlink", Internal = true }; }, propertyName);
                            break;
                        }
                    default:
                        AddUdfProperty(propertyName, d);
                        break;
                }
            });

            // Names without "UDF" go through SysName2Code, so a known alias is replaced by its
            // definition code before the lookup below; other names stay as they are.
            if (ModelHelpers.SysString.IndexOf(propertyName, "UDF") < 0)
            {
                SysName2Code(ref propertyName);
            }
           if (propertyName != null)
            {
                // A given name loads only its own definition, and only when it contains "UDF" in
                // any casing. A built-in field name therefore adds no user-defined field.
                if (ModelHelpers.IndexOfSysCaseless(propertyName, "UDF", 0) >= 0)
                {
                    addDefRecords(AContext.UdfDefinitionAccess.ReadByCode((int)this.clientType, propertyName));
                }
            }
            else
            {
                // With no name, every definition for this client type is read, handed back through
                // definitionRecords and added one by one.
                definitionRecords = AContext.UdfDefinitionAccess.Read((int)this.clientType);
                foreach (var d in definitionRecords)
                {
                    addDefRecords(d);
                }
            }
        }

        /// <summary>
        /// Collects definition codes for a batch of property names so that UdfDefinitionAccess can
        /// pre-read them in one call.
        /// </summary>
        public override void PreReadDynamicProperties(IEnumerable<string> scodes)
        {
            if (scodes != null)
            {
                // The set drops repeated names before the pre-read.
                HashSet<string> sysNames = new HashSet<string>();
                foreach (var s in scodes)
                {
                    string s0 = s;
                    int index = ModelHelpers.SysString.IndexOf(s0, "UDF");
                    // Names already containing "UDF" are kept as given. Other names are kept only
                    // if SysName2Code translates them, so plain built-in names are dropped.
                    if (index >= 0)
                    {
                        sysNames.Add(s0);
                        continue;
                    }
                    string s1 = s0;
                    if (SysName2Code(ref s1))
                    {
                        sysNames.Add(s1);
                    }
                }
                // The pre-read call is skipped entirely when no name qualified.
                if (sysNames.Count > 0)
                {
                    AContext.UdfDefinitionAccess.PreReadByCode((int)clientType, sysNames);
                }
            }
            else
            {
                // A null list reads all definitions for the client type; the result is not kept
                // here.
                AContext.UdfDefinitionAccess.Read((int)clientType);
            }
        }

        /// <summary>
        /// Lowercases the name before matching, so "UDFDate" and "udfdate" both become
        /// TypeId2Code(57997). Each of the four aliases is replaced by the code for a fixed type
        /// id, and true is returned. Any other name is left untouched and false is returned, which
        /// PreReadDynamicProperties uses to drop it.
        /// </summary>
        public static bool SysName2Code(ref string sname)
        {
            switch (ModelHelpers.SysString.ToLower(sname))
            {
                case "udfdate":
                    sname = UdfDefinitionRecord.TypeId2Code(57997);
                    break;
                case "udftimebased":
                    sname = UdfDefinitionRecord.TypeId2Code(57993);
                    break;
                case "udfhyperlink":
                    sname = UdfDefinitionRecord.TypeId2Code(57994);
                    break;
                case "udfcheckbox":
                    sname = UdfDefinitionRecord.TypeId2Code(60073);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the LastName value as the display text: null for a null object, and an empty string
        /// when no LastName value is present.
        /// </summary>
        public string GetDisplayValue(ILeadObject o)
		{
			if (o == null)
			{
				return null;
			}
			if (o.HasPropertyValue("LastName"))
			{
				return o.Property<IStringValue>("LastName").Value;
			}
			return "";
		}

		/// <summary>
		/// Rejects null values and values that are not LeadObject instances without touching msg.
		/// Only lead objects reach DoValidate, which receives msg by reference.
		/// </summary>
		public override bool Validate(IValue v, ref string msg)
		{
			if (v == null)
			{
				return false;
			}
			if (!typeof(LeadObject).IsAssignableFrom(v.GetType()))
			{
				return false;
			}
			return this.DoValidate(v as MxMultiValue, ref msg);
		}

		/// <summary>
		/// Tests the 4096 bit of clientType. For example, 4097 yields a list holding "R:01", the
		/// tag every field in AddProperty carries, while 1 yields an empty list.
		/// </summary>
		public override List<string> GetAppliesTo(int clientType)
		{
			List<string> list = new List<string>();
			if ((clientType & 4096) != 0)
			{
				list.Add("R:01");
			}
			return list;
		}

		/// <summary>
		/// The field ID is compared after ToSysLower, so any casing of "OwnerRefuid" gets an empty
		/// rule; other fields take the base rule.
		/// </summary>
		public override string GetMandatoryRule(FieldCode code)
		{
			string sysLower = ModelHelpers.ToSysLower(code.ID);

			string text;
			if (sysLower == "ownerrefuid")
			{
				text = "";
			}
			else
			{
				text = base.GetMandatoryRule(code);
			}
			return text;
		}

		/// <summary>
		/// Adds a clause on the customization schema's Org string, then lets four fields add their
		/// own clauses to the same logical clause. Each name passed to the indexer has to resolve
		/// to a registered field.
		/// </summary>
		public override void AddLabelFilter(LogicalClause or, CustomizationStringSchema fsch)
		{
			or.Clauses.Add(new StringClause("Leads.BusAddress.Org", fsch["Org"] as StringSchema, "Acc.Org"));

			this["Address"].AddLabelFilter(or, fsch);
			this["BusPhone"].AddLabelFilter(or, fsch);
			this["BusFax"].AddLabelFilter(or, fsch);
			this["AssociationDescription"].AddLabelFilter(or, fsch);
		}




    }
}
