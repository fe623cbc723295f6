/*
 * Describes the campaign entity type. The constructor fixes the version, entry flag, resource id
 * and name. AddProperty registers the built-in fields and then any user-defined string fields
 * whose definitions it reads through the access context's UdfDefinitionAccess. A caller asks
 * either for every property by passing a null name, or for one property. That one property may be
 * a user-defined code containing FieldCodes.UDFSeparator, or one of the aliases u_string and
 * u_stringwoption. PreReadDynamicProperties accepts the same kinds of codes and hands them to
 * UdfDefinitionAccess in one batch, mirroring the per-code reads in AddProperty, including the
 * Plan client type used for Int32 and Double codes.
 */
using System.Collections.Generic;
using System.Linq;
using static Valraria.Model.Access.UdfDefinitionRecord;

namespace Valraria.Model
{
    public class CampaignSchema : UdfObjectSchema
    {
        public override string ValrariaType { get { return "CMPG"; } }

        public static VersionInfo CurrentVersion = new VersionInfo(0, 1);

        /// <summary>
        /// Every campaign schema points at the shared static CurrentVersion object and is marked as
        /// an entry type with its own resource id and name.
        /// </summary>
        public CampaignSchema(IAccessContext ctx, FieldCode code) : base(ctx, code, ClientType.Campaign)
        {
            Version = CurrentVersion;
            Entry = true;
            ResourceId = "104";
            Name = "Campaign";
        }

        /// <summary>
        /// Returns null for a null object and an empty string for an object with no Name value, so
        /// a caller can tell a missing object from an unnamed one; otherwise it returns the Name
        /// string.
        /// </summary>
        public string GetDisplayValue(ICampaignObject o)
        {
            if (o != null)
            {
                if (o.HasPropertyValue(FieldCodes.Name))
                    return o.Property<IStringValue>(FieldCodes.Name).Value;
                else
                    return "";
            }
            return null;
        }
        /// <summary>
        /// Builds a CampaignObject only when T can hold one, e.g. T = CampaignObject or one of its
        /// base types; for any other T it returns null instead of throwing.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(CampaignObject)))
                return new CampaignObject(this) as T;

            return null;
        }

        /// <summary>
        /// Campaigns supply null as their default security status.
        /// </summary>
        internal override ISecStatus GetDefaultSecStatus()
        {
            return null;
        }

        internal override ISecStatus CreatePropertySecStatus(SecStatusSchema schema, MxFieldSchema field, ISecStatus value, IMultiValue owner)
        {
            return base.CreatePropertySecStatus(schema, field, value, owner);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Delegates to the three-argument overload and discards the definition records it
            // reports.
            AddProperty(propertyName, includeLabels, out var _);
        }

        /// <summary>
        /// Registers the built-in fields first, then user-defined ones. DefinitionRecords is
        /// non-null only when propertyName is null, where it holds the records read for the String
        /// and StringWOption types.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels, out IEnumerable<Valraria.Model.Access.UdfDefinitionRecord> DefinitionRecords)
        {
            // Stays null for single-property requests, since only the bulk branch below assigns a
            // list.
            DefinitionRecords = null;

            // Key field whose factory wraps each raw key in a CampaignKey, with Name as its
            // display field and a Queryable list of six field names, including the owner and
            // creator __Uid paths.
            Add(new FieldCode(Code, FieldCodes.UId), c => 
                {
                    var f = new MxEntityKeySchema(Model.FieldCodes.TypeEntityKey, AContext, c, (k) => { return new CampaignKey(k); });
                    f.ResourceId = "103";
                    f.Name = FieldCodes.Name;
                    f.Queryable = new string[] { FieldCodes.Name, FieldCodes.Description, "ExternalCode",  "Metadata", "Owner__Uid", "CreatedBy__Uid" };
                    f.Sortable = true;
                    return f; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.Status), c => { return new StatusSchema(AContext, c) { ResourceId = "92", Name = FieldCodes.Status, Sortable = true, Internal = DefaultEntry }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.Description), c => { return new StringSchema(AContext, c) { ResourceId = "90", Name = FieldCodes.Description, HasOption = true, Sortable = true, Nullable = DefaultEntry }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.ExternalCode), c => { return new StringSchema(AContext, c) { ResourceId = "97", Name = FieldCodes.ExternalCode, Nullable = DefaultEntry }; }, propertyName);
            Add(new FieldCode(Code, "Manager"), c => { return new MxInt64KeySchema(Model.FieldCodes.TypeUid, AContext, c, (k) => { return new CampaignTemplateKey(k); }) { ResourceId = "60", Name = FieldCodes.TooltipManager, Nullable = false, Sortable = true, Internal = true }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.CampaignCost), c => {
                    var f = new CurrencySchema(AContext, c);
                    f.AppliesTo = new string[] { "Campaign" };
                    f.ResourceId = "7";
                    f.Name = FieldCodes.Cost;
                    f.Sortable = true;
                    f.Nullable = DefaultEntry;
                    return f; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.AverageDealSize), c => {
                    var f = new CurrencySchema(AContext, c);
                    f.AppliesTo = new string[] { "Campaign" };
                    f.ResourceId = "127";
                    f.Name = FieldCodes.AverageDealSize;
                    f.Sortable = true;
                    f.Nullable = DefaultEntry;
                    f.Corporate = true;
                    return f; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.ProjectedNumDeals), c => {
                    var f = new CurrencySchema(AContext, c);
                    f.AppliesTo = new string[] { "Campaign" };
                    f.ResourceId = "155";
                    f.Name = FieldCodes.ProjectedNumDeals;
                    f.Sortable = true;
                    f.Nullable = DefaultEntry;
                    return f; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.Owner), c => { return new UidSchema(AContext, c) { ResourceId = "230", Name = FieldCodes.Owner, HasOption = true, Sortable = true }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.StartDate), c => { return new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "218", Name = FieldCodes.StartDate, Nullable = false, Sortable = true }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.CreatedBy), c => { return new UidSchema(AContext, c) { ResourceId = "220", Name = FieldCodes.CreatedBy, HasOption = true, Sortable = true }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.CreationTime), c => { return new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "217", Name = FieldCodes.Created, Nullable = false, Sortable = true }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.Huid), c => { return new StringSchema(AContext, c) { Name = FieldCodes.Huid, Assignable = false, Queryable = new string[0] }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.Metadata), c => { return new MetadataSchema(AContext, c) { Name = FieldCodes.Metadata, ResourceId = null, Nullable = false, Assignable = false, Internal = true }; }, propertyName);

            // Adds one user-defined definition. A null definition is ignored. String and
            // StringWOption definitions get a UdfFieldCode built on FSimpleString or
            // UStringWOption, with a fixed resource id and Nullable false. Every other type goes
            // to AddUdfProperty.
            System.Action<Valraria.Model.Access.UdfDefinitionRecord> addDefinition = (d) =>
            {
                if (d == null)
                    return;

                switch (d.TypeId)
                {
                    case (int)TypeCode.String:
                        Add(new UdfFieldCode(Code, FieldCodes.FSimpleString, d), c => { 
                            var f = CreateUdfProperty(c, d);
                            f.ResourceId = "109";
                            f.Nullable = false;
                            return f; 
                        }, propertyName);
                        break;
                    case (int)TypeCode.StringWOption:
                        Add(new UdfFieldCode(Code, FieldCodes.UStringWOption, d), c => 
                        {
                            var f = CreateUdfProperty(c, d);
                            f.ResourceId = "113";
                            f.Nullable = false;
                            return f;
                        }, propertyName);
                        break;
                    default:
                        this.AddUdfProperty(propertyName, d);
                        break;
                }
            };

            // Maps the shorthand names to the real type codes before the branch below. For
            // example, "U_String" lowercases to "u_string" and becomes
            // TypeId2Code((int)TypeCode.String). Names that already contain the separator, and any
            // other name, pass through unchanged.
            if (propertyName != null && propertyName.IndexOf(FieldCodes.UDFSeparator) < 0)
            {
                switch (ModelHelpers.ToSysLower(propertyName))
                {
                    case "u_string":
                        propertyName = Access.UdfDefinitionRecord.TypeId2Code((int)TypeCode.String);
                        break;
                    case "u_stringwoption":
                        propertyName = Access.UdfDefinitionRecord.TypeId2Code((int)TypeCode.StringWOption);
                        break;
                }
            }

            // A null name means all properties: every String and StringWOption definition for this
            // schema's clientType is read, returned through DefinitionRecords and added one by
            // one.
            if (propertyName == null)
            {
                DefinitionRecords = AContext.UdfDefinitionAccess.Read((int)clientType, new int[] { (int)TypeCode.String, (int)TypeCode.StringWOption });

                foreach (var definition in DefinitionRecords)
                    addDefinition(definition);
            }
            else if (ModelHelpers.SysString.Contains(propertyName, FieldCodes.UDFSeparator))
            {
                // Int32 and Double codes, compared caselessly, are looked up under ClientType.Plan
                // instead of this schema's clientType. A lookup that returns null is dropped by
                // addDefinition.
                if (ModelHelpers.CaselessSysEqual(propertyName, new string[] { Access.UdfDefinitionRecord.TypeId2Code((int)TypeCode.Int32), Access.UdfDefinitionRecord.TypeId2Code((int)TypeCode.Double) }))
                    addDefinition(AContext.UdfDefinitionAccess.ReadByCode((int)ClientType.Plan, propertyName));
                else
                    addDefinition(AContext.UdfDefinitionAccess.ReadByCode((int)clientType, propertyName));
            }
        }
        /// <summary>
        /// A null list pre-reads all String and StringWOption definitions. Otherwise each code is
        /// normalized as in AddProperty, and the codes are then pre-read in one batch.
        /// </summary>
        public override void PreReadDynamicProperties(IEnumerable<string> scodes)
        {
            if (scodes != null)
            {
                // The set drops duplicates, so repeating a code, or passing both "u_string" and
                // "U_STRING", requests it only once.
                HashSet<string> codes = new HashSet<string>();

                foreach (var c in scodes)
                {
                    var code = c;
                    var pos = code.IndexOf(FieldCodes.UDFSeparator);

                    // Codes that already contain the separator are kept exactly as given, without
                    // case folding.
                    if (pos >= 0)
                    {
                        codes.Add(code);
                        continue;
                    }

                    // Only the two aliases are translated; any other separator-free code is
                    // dropped and never pre-read.
                    switch (ModelHelpers.ToSysLower(code))
                    {
                        case "u_string":
                            codes.Add(Access.UdfDefinitionRecord.TypeId2Code((int)TypeCode.String));
                            break;
                        case "u_stringwoption":
                            codes.Add(Access.UdfDefinitionRecord.TypeId2Code((int)TypeCode.StringWOption));
                            break;
                    }
                }


                // Case-sensitive match on the Int32 and Double codes. These codes are also
                // pre-read under ClientType.Plan, matching the lookup AddProperty makes for them.
                var DefinitionsToCache = codes.Where(e => e == Access.UdfDefinitionRecord.TypeId2Code((int)TypeCode.Int32) || e == Access.UdfDefinitionRecord.TypeId2Code((int)TypeCode.Double));

                if (DefinitionsToCache.Count() > 0)
                    AContext.UdfDefinitionAccess.PreReadByCode((int)ClientType.Plan, DefinitionsToCache);

                // Runs for every non-null list, even when no code survived, so it may receive an
                // empty set.
                AContext.UdfDefinitionAccess.PreReadByCode((int)clientType, codes);
            }
            else
            {
                // The returned records are not kept in this method.
                AContext.UdfDefinitionAccess.Read((int)clientType, new int[] { (int)TypeCode.String, (int)TypeCode.StringWOption });
            }
        }

        /// <summary>
        /// Tests the clientType argument, which hides the schema's own clientType member inside
        /// this method, against the CampaignAssocbl bit. Any value with that bit set yields
        /// ["Campaign"], and any other value yields an empty list, never null.
        /// </summary>
        public override List<string> GetAppliesTo(int clientType)
        {
            List<string> b = new List<string>();

            if ((clientType & (int)ClientType.CampaignAssocbl) != 0)
                b.Add("Campaign");

            return b;
        }

        /// <summary>
        /// Fails for null and for any value whose runtime type is not CampaignObject or derived
        /// from it; otherwise DoValidate decides the result.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if ((v as IValue) != null)
            {
                if (typeof(CampaignObject).IsAssignableFrom(v.GetType()))
                    return DoValidate(v as MxMultiValue, ref msg);
            }

            return false;
        }

        public override string GetFieldLabel(FieldCode code)
        {
            return base.GetFieldLabel(code);
        }

        /// <summary>
        /// Integer-backed status field whose display text comes from customization labels; its
        /// constructor turns HasOption on.
        /// </summary>
        public class StatusSchema : RefIntegerSchema
        {
            public StatusSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
            {
                HasOption = true;
            }

            public override string GetDisplayValue(int value)
            {
                string ret = string.Empty;
                // Pre-reads the customization labels when they are not yet cached, before any Get
                // call below.
                if (!AContext.CustomizationLabel.Cached)
                    AContext.CustomizationLabel.PreRead(AContext);

                // Each case passes a label id and English text. For example, 4 is
                // Status.CompleteWithFailure and uses label "145". Failed shares the default
                // branch, so any number outside the enum, such as 7 or -1, also displays as
                // Failed.
                switch (value)
                {
                    case (int)(Valraria.Model.CampaignSchema.Status.New):
                        ret = AContext.CustomizationLabel.Get("144", "New");
                        break;
                    case (int)(Valraria.Model.CampaignSchema.Status.Updated):
                        ret = AContext.CustomizationLabel.Get("213", "Updated");
                        break;
                    case (int)(Valraria.Model.CampaignSchema.Status.InProcess):
                        ret = AContext.CustomizationLabel.Get("159", "In Process");
                        break;
                    case (int)(Valraria.Model.CampaignSchema.Status.Completed):
                        ret = AContext.CustomizationLabel.Get("146", "Completed");
                        break;
                    case (int)(Valraria.Model.CampaignSchema.Status.CompleteWithFailure):
                        ret = AContext.CustomizationLabel.Get("145", "Complete with Failure");
                        break;
                    case (int)(Valraria.Model.CampaignSchema.Status.Abandoned):
                        ret = AContext.CustomizationLabel.Get("143", "Abandoned");
                        break;
                    case (int)(Valraria.Model.CampaignSchema.Status.Suspended):
                        ret = AContext.CustomizationLabel.Get("212", "Suspended");
                        break;
                    case (int)(Valraria.Model.CampaignSchema.Status.Failed):
                    default:
                        ret = AContext.CustomizationLabel.Get("154", "Failed");
                        break;
                }
                return ret;
            }
        }

        /// <summary>
        /// Stored status integers. Failed is 99, leaving 7 to 98 unassigned, and StatusSchema
        /// displays those values as Failed too.
        /// </summary>
        public enum Status : int
        {
            New = 0,
            Updated = 1,
            InProcess = 2,
            Completed = 3,
            CompleteWithFailure = 4,
            Abandoned = 5,
            Suspended = 6,
            Failed = 99
        }
    }
}
