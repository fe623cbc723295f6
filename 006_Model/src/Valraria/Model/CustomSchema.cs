/*
 * Describes the fields of a "Custom" record and builds CustomObject instances for it. AddProperty
 * registers a fixed set of fields, each as a field code paired with a lambda that builds its
 * property schema. It then adds user-defined fields read from AContext.UdfDefinitionAccess for the
 * inherited clientType. PreReadDynamicProperties lets callers load those definitions ahead of
 * time, either for a set of codes or for the whole client type. Validate and GetDisplayValue work
 * on the objects that CreateObject returns.
 */
using System;
using System.Collections.Generic;

using Valraria.Data;

namespace Valraria.Model
{
    /// <summary>
    /// Passes ClientType.Custom to the UdfObjectSchema base; every UDF lookup below uses the
    /// inherited clientType member, cast to int.
    /// </summary>
    public class CustomSchema : UdfObjectSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(1, 5);

        public override string ValrariaType => "Custom";

        public CustomSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code, ClientType.Custom)
        {
            // Each new instance starts at Version_Current (1.5) and with Entry set.
            Version = Version_Current;
            Entry = true;
        }

        /// <summary>
        /// Returns a new CustomObject bound to this schema when T can hold one, that is, when T is
        /// CustomObject or a base type or interface of it. For any other T it returns default(T),
        /// which is null because the as-cast requires T to be a reference type.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(CustomObject)))
                return new CustomObject(this) as T;

            return default(T);
        }

        /// <summary>
        /// A null propertyName builds the full schema; a single name adds just that property. The
        /// name is handed to every Add call along with the field code and its factory.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Entity key for CUSTOM_ID; the inner lambda wraps the key field schema in a
            // CustomKey, and queries on it accept only the six operators listed.
            Add(new FieldCode(Code, StringTable.GetString(0x4171)), c => new MxEntityKeySchema(Field.CUSTOM_ID, AContext, c, k => new CustomKey((MxFieldSchema)k)) { Sortable = true, Queryable = new string[] { "==", "!=", "<>", "contains", "endsWith", "beginsWith" } }, propertyName);
            // Text field named by CustomObject.TextName, limited to 24 characters.
            Add(new FieldCode(Code, StringTable.GetString(0x2033)), c => new StringSchema(AContext, c) { ResourceId = StringTable.GetString(0x2434), Name = CustomObject.TextName, MaxLength = 24, Sortable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(0x22FB)), c => new StringSchema(AContext, c) { ResourceId = StringTable.GetString(0xDBFF), Name = Field.SITECODE, MaxLength = 80, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_NOTE), c => new StringSchema(AContext, c) { ResourceId = StringTable.GetString(0xDC1A), Name = Field.NOTE, MaxLength = 1024 }, propertyName);
            // Created and modified pairs: user ids with options plus nullable date-times, all
            // sortable.
            Add(new FieldCode(Code, MXFC.MXFC_CUS_CSTS), c => new UidSchema(AContext, c) { ResourceId = StringTable.GetString(0xDB04), Name = Field.CREATEDBY, HasOption = true, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_CTTS), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = StringTable.GetString(0xDB3A), Name = Field.CREATEDON, Nullable = true, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_MSTS), c => new UidSchema(AContext, c) { ResourceId = StringTable.GetString(0xDA95), Name = Field.MODIFIEDBY, HasOption = true, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_MTTS), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = StringTable.GetString(0xDAAA), Name = Field.MODIFIEDON, Nullable = true, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_SEC_ACCESS), c => new SecAccess2LvlSchema(AContext, c), propertyName);
            // The status field code also carries a system string array as its third argument, and
            // the status cannot be assigned.
            Add(new FieldCode(Code, MXFC.MXFC_CUS_STATUS, new string[] { ModelHelpers.SysStrings.MXSTR_CUS_PROJECT_STS }), c => new SecStatus2LvlApplSchema(AContext, c) { Assignable = false }, propertyName);
            // User-defined slots 1 to 4 are strings of up to 255 characters, and slots 5 to 10 are
            // integers.
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD1V), c => new StringSchema(AContext, c) { ResourceId = StringTable.GetString(0xDB7B), Name = Field.USERDEF1, MaxLength = 255, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD2V), c => new StringSchema(AContext, c) { ResourceId = StringTable.GetString(0xDB50), Name = Field.USERDEF2, MaxLength = 255, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD3V), c => new StringSchema(AContext, c) { ResourceId = StringTable.GetString(0xDB69), Name = Field.USERDEF3, MaxLength = 255, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD4V), c => new StringSchema(AContext, c) { ResourceId = StringTable.GetString(0xDB1F), Name = Field.USERDEF4, MaxLength = 255, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD5N), c => new IntegerSchema(AContext, c) { ResourceId = StringTable.GetString(0xDAF9), Name = Field.USERDEF5, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD6N), c => new IntegerSchema(AContext, c) { ResourceId = StringTable.GetString(0xDAE2), Name = Field.USERDEF6, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD7N), c => new IntegerSchema(AContext, c) { ResourceId = StringTable.GetString(0xDABB), Name = Field.USERDEF7, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD8N), c => new IntegerSchema(AContext, c) { ResourceId = StringTable.GetString(0xDACC), Name = Field.USERDEF8, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD9N), c => new IntegerSchema(AContext, c) { ResourceId = StringTable.GetString(0xDAD5), Name = Field.USERDEF9, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD10N), c => new IntegerSchema(AContext, c) { ResourceId = StringTable.GetString(0xD9E2), Name = Field.USERDEF10, Sortable = true }, propertyName);
            // Slots 11 to 14 are numerics with 8 decimal places and slots 15 to 18 are nullable
            // date-times. These eight codes are the only ones here that also set MaxID from the
            // string table.
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD11N) { MaxID = StringTable.GetString(8246) }, c => new NumericSchema(AContext, c) { ResourceId = StringTable.GetString(0xD9F1), Name = Field.USERDEF11, DecimalPlaces = 8, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD12N) { MaxID = StringTable.GetString(10177) }, c => new NumericSchema(AContext, c) { ResourceId = StringTable.GetString(0xD9AC), Name = Field.USERDEF12, DecimalPlaces = 8, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD13N) { MaxID = StringTable.GetString(10204) }, c => new NumericSchema(AContext, c) { ResourceId = StringTable.GetString(0xD9BB), Name = Field.USERDEF13, DecimalPlaces = 8, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD14N) { MaxID = StringTable.GetString(10223) }, c => new NumericSchema(AContext, c) { ResourceId = StringTable.GetString(0xD972), Name = Field.USERDEF14, DecimalPlaces = 8, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD15V) { MaxID = StringTable.GetString(10235) }, c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = StringTable.GetString(0xD983), Name = Field.USERDEF15, Nullable = true, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD16V) { MaxID = StringTable.GetString(10123) }, c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = StringTable.GetString(0xD94D), Name = Field.USERDEF16, Nullable = true, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD17V) { MaxID = StringTable.GetString(10139) }, c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = StringTable.GetString(0xD95B), Name = Field.USERDEF17, Nullable = true, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MXFC.MXFC_CUS_UD18V) { MaxID = StringTable.GetString(10155) }, c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = StringTable.GetString(0xD987), Name = Field.USERDEF18, Nullable = true, Sortable = true }, propertyName);
            // Read-only string field (Assignable = false) given an empty operator list.
            Add(new FieldCode(Code, StringTable.GetString(0x4072)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[] { } }, propertyName);

            // Add UDF definitions to primary schema
            if (propertyName == null)
            {
                // Full build: every UDF definition for the client type is added, then the method
                // returns so the single-name path below is not reached.
                foreach (var d in AContext.UdfDefinitionAccess.Read((int)clientType, null))
                    AddUdfProperty(propertyName, d);

                return;
            }

            // Else, only add UDF definitions if asked
            if (propertyName == null || !ModelHelpers.SysString.Contains(propertyName, ".Udf."))
                return;

            var def = AContext.UdfDefinitionAccess.ReadByCode((int)clientType, propertyName);
            // When no definition has that code, nothing is added and no error is raised.
            if (def == null)
                return;

            AddUdfProperty(propertyName, def);
        }

        /// <summary>
        /// Loads UDF definitions before properties are requested. Given codes go through
        /// PreReadByCode; when scodes is null, every definition for the client type is read through
        /// Read, and the returned list is not kept here.
        /// </summary>
        public override void PreReadDynamicProperties(IEnumerable<string> scodes)
        {
            if (scodes != null)
                AContext.UdfDefinitionAccess.PreReadByCode((int)clientType, scodes);
            else
                AContext.UdfDefinitionAccess.Read((int)clientType, null);
        }

        /// <summary>
        /// Returns null for a null object and an empty string when the object has no display-key
        /// value. Otherwise it returns that value's string.
        /// </summary>
        public string GetDisplayValue(ICustomObject o) =>
            o == null ? null : o.HasPropertyValue(MxObjectSchema.DisplayKeyCode) ? o.Property<IStringValue>(MxObjectSchema.DisplayKeyCode).Value : "";

        /// <summary>
        /// The clientType parameter hides the inherited member of the same name. Only bit 512 is
        /// tested: 514 &amp; 512 = 512 gives ["Jobs"], while 256 gives an empty list.
        /// </summary>
        public override List<string> GetAppliesTo(int clientType)
        {
            var appliesTo = new List<string>();
            if ((clientType & 512) != 0) appliesTo.Add("Jobs");
            return appliesTo;
        }

        /// <summary>
        /// Returns false for null, or for values whose runtime type is neither CustomObject nor
        /// derived from it. Otherwise DoValidate decides, with msg passed through by reference.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;

            if (!typeof(CustomObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
