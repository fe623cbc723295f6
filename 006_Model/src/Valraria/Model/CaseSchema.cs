/*
 * Describes the case record type: it registers the fixed case properties and the user-defined
 * fields, decides read and update rights, creates case objects and validates values. AddProperty
 * is the central path. A null name adds every fixed property and loads the UDF definitions of type
 * ids 60025 and 60028. A name is first mapped from an alias to a type code by MapToTypeCode, then
 * its single definition is read by code. Each definition read goes to a local callback that
 * dispatches on TypeId. PreReadDynamicProperties repeats the same name mapping so definitions can
 * be fetched in batches before AddProperty needs them.
 */
using Valraria.Model.Access;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
    public class CaseSchema : UdfObjectSchema
    {
        /// <summary>
        /// Assigned to Version in the constructor, so every instance reports 0.5.
        /// </summary>
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 5);

        /// <summary>
        /// This string is also put into every property's AppliesTo list and returned by
        /// GetAppliesTo.
        /// </summary>
        public override string ValrariaType { get { return "Case"; } }

        /// <summary>
        /// Returns null for a null object and an empty string when the object has no "subject"
        /// value. Otherwise it returns the subject's string, so callers can tell a missing object
        /// from a missing subject.
        /// </summary>
        public string GetDisplayValue(ICaseObject o)
        {
            if (o != null)
            {
                if (o.HasPropertyValue("subject"))
                    return o.Property<IStringValue>("subject").Value;
                else
                    return "";
            }
            else
                return null;
        }

        /// <summary>
        /// ClientType.Case goes to the base, which sets the clientType used later for UDF
        /// definition reads; Entry, ResourceId and Name are fixed for all cases.
        /// </summary>
        public CaseSchema(IAccessContext ctx, FieldCode code) : base(ctx, code, ClientType.Case)
        {
            Version = Version_Current;
            Entry = true;
            ResourceId = "CA";
            Name = "Case";
        }

        /// <summary>
        /// The "as T" form limits T to reference types, so a non-matching T yields null.
        /// CreateObject&lt;CaseObject&gt;() returns a new case bound to this schema, and an
        /// unrelated class returns null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(CaseObject)))
                return new CaseObject(this) as T;
            else
                return default(T);
        }

        internal override ISecStatus GetDefaultSecStatus()
        {
            // The status object is built from the schema of the CASTA property, so CASTA must
            // already be registered by AddProperty.
            var secStatus = this["CASTA"].CreateObject<SecStatusField>();
            // All four flags come from the case handler and describe rights on cases as a type,
            // not on a particular record.
            secStatus.CanCreate = AContext.Security.CaseHandler.CanCreate();
            secStatus.CanRead = AContext.Security.CaseHandler.CanRead();
            secStatus.CanUpdate = AContext.Security.CaseHandler.CanUpdate();
            secStatus.CanDelete = AContext.Security.CaseHandler.CanDelete();
            return secStatus;
        }


        /// <summary>
        /// Starts from the base result and may only narrow it, never widen it. For the CXTSEXMGR
        /// field, a caller with update rights who is neither ImGod nor CustomerServiceManager gets
        /// a clone of s2 instead, but only when record n1 already holds a CXTSEXMGR value. An empty
        /// field keeps the base status.
        /// </summary>
        internal override ISecStatus CreatePropertySecStatus(SecStatusSchema s, MxFieldSchema f, ISecStatus s2, IMultiValue n1)
        {
            var s3 = base.CreatePropertySecStatus(s, f, s2, n1);
            if (s3.CanUpdate)
            {
                if (f.Code.Any(new[] { "CXTSEXMGR" }) && !AContext.ImGod)
                {
                    if (!AContext.Security.Role.CustomerServiceManager)
                    {
                        if (n1.HasPropertyValue("CXTSEXMGR"))
                            s3 = s2.Clone(false, null, false, false);
                    }
                }
            }
            // The base result is returned unchanged for every other field and caller.
            return s3;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Convenience overload; the definition records produced by a null-name load are
            // discarded here.
            IEnumerable<UdfDefinitionRecord> DefinitionRecords; AddProperty(propertyName, includeLabels, out DefinitionRecords);
        }

        protected override void AddProperty(string propertyName, bool includeLabels, out IEnumerable<UdfDefinitionRecord> DefinitionRecords)
        {
            // Stays null unless propertyName is null, the only path that assigns the records read.
            DefinitionRecords = null;
            // DefaultEntry picks the key schema. It is either "CaseDefault" with CaseDefaultKey
            // and an extra string on the field code, or "CaseContactID" with CaseKey. Both share
            // ResourceId, Name and the six queryable codes.
            if (DefaultEntry)
                Add(new FieldCode(Code, "CAID", new string[] { StringTable.GetString(29313) }), (c) => new MxEntityKeySchema("CaseDefault", AContext, c, (s) => new CaseDefaultKey(s)) { ResourceId = StringTable.GetString(29227), Name = "CaseExternal", Queryable = new[] { "CAID", "CAEXID", "CAEXEMAIL", "CAEXPHONE", "CAEXOTHER", "CAEXTERNALID" }, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            else
                Add(new FieldCode(Code, "CAID"), (c) => new MxEntityKeySchema("CaseContactID", AContext, c, (s) => new CaseKey(s)) { ResourceId = StringTable.GetString(29227), Name = "CaseExternal", Queryable = new[] { "CAID", "CAEXID", "CAEXEMAIL", "CAEXPHONE", "CAEXOTHER", "CAEXTERNALID" }, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            // CAEXID exists only outside default-entry mode and can't be assigned.
            if (!DefaultEntry)
                Add(new FieldCode(Code, "CAEXID"), (c) => new StringSchema(AContext, c) { ResourceId = "AE", Name = "CaseExId", MaxLength = 24, Sortable = true, AppliesTo = new[] { ValrariaType }, Assignable = false }, propertyName);
            // Nullable = DefaultEntry makes subject, details, added-by, priority and severity
            // optional in default-entry mode and required otherwise.
            Add(new FieldCode(Code, "CASUBJECT"), (c) => new StringSchema(AContext, c) { ResourceId = "CO", Name = "Subject", Nullable = DefaultEntry, MaxLength = 127, HasOption = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "CADETAILS"), (c) => new StringSchema(AContext, c) { ResourceId = "CP", Name = "Details", Nullable = DefaultEntry, MaxLength = 9215, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "XADDEDBYID", new string[] { StringTable.GetString(16529) }), (c) => new MxEntityKeySchema("CaseAddedBy", AContext, c, (s) => new AbEntryKey(s)) { ResourceId = "CD", Name = "AddedBy", Nullable = DefaultEntry, Internal = DefaultEntry, AppliesTo = new[] { ValrariaType } }, propertyName);
            // Pairs with XADDEDBYID: both use ResourceId "CD" and Name "AddedBy". One is a key
            // schema and this one is an AbEntrySchema that can't be assigned.
            Add(new FieldCode(Code, "XCAAEXID", new string[] { "XCAAEXADDED" }), (c) => new AbEntrySchema(AContext, c, ClientType.AbEntry) { ResourceId = "CD", Name = "AddedBy", Nullable = DefaultEntry, Assignable = false, Internal = DefaultEntry, AppliesTo = new[] { ValrariaType } }, propertyName);
            // CXTSSRC and CXTSSRCEX share MaxID "CXTSSRC" and the "Source" name, in the same key
            // plus read-only entry pattern as the added-by pair.
            Add(new FieldCode(Code, "CXTSSRC") { MaxID = "CXTSSRC" }, (c) => new MxEntityKeySchema("CaseSource", AContext, c, (s) => new AbEntryKey(s)) { ResourceId = "CS", Name = "Source", Nullable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "CXTSSRCEX") { MaxID = "CXTSSRC" }, (c) => new AbEntrySchema(AContext, c, ClientType.Contact) { ResourceId = "CS", Name = "Source", Nullable = true, Assignable = false, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "CXTSTYP"), (c) => new UidSchema(AContext, c) { ResourceId = "CT", Name = "Type", Nullable = true, HasOption = true, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "CXTSPRI"), (c) => new CasePrioritySchema(AContext, c) { ResourceId = "CR", Name = "Priority", Nullable = DefaultEntry, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "CXTSSVR"), (c) => new CaseSeveritySchema(AContext, c) { ResourceId = "CV", Name = "Severity", Nullable = DefaultEntry, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "CXTSCLO"), (c) => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "CL", Name = "CloseDate", Nullable = true, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "CXTSMGR"), (c) => new UidSchema(AContext, c) { ResourceId = "CM", Name = "CaseManagerID", Nullable = true, HasOption = true, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "CXTSEXMGR") { MaxID = StringTable.GetString(29274) }, (c) => new UidSchema(AContext, c) { ResourceId = "CN", Name = "CaseManagerEXID", Nullable = true, HasOption = true, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            // Wrapper flagged IsDatabaseUtc, used only by the next field; every other date field
            // gets AContext.DateTimeContext directly.
            IDateTimeContext databaseDateTimeContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };
            Add(new FieldCode(Code, StringTable.GetString(29292)) { MaxID = StringTable.GetString(29297) }, (c) => new DateTimeSchema(databaseDateTimeContext, AContext, c) { ResourceId = StringTable.GetString(28705), Name = StringTable.GetString(28729), Nullable = true, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17609)), (c) => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = StringTable.GetString(28829), Name = StringTable.GetString(31562), Nullable = false, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17606)), (c) => new UidSchema(AContext, c) { ResourceId = StringTable.GetString(28855), Name = StringTable.GetString(31663), Nullable = false, HasOption = true, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17713)), (c) => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = StringTable.GetString(28749), Name = StringTable.GetString(31616), Nullable = false, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17705)), (c) => new UidSchema(AContext, c) { ResourceId = StringTable.GetString(28773), Name = StringTable.GetString(17705), Nullable = false, HasOption = true, Sortable = true, AppliesTo = new[] { ValrariaType } }, propertyName);
            // The security-status property read by GetDefaultSecStatus; its empty Queryable list
            // keeps it out of queries.
            Add(new FieldCode(Code, "CASTA"), (c) => new SecStatusSchema(AContext, c) { ResourceId = "CF", Name = "secUsers", Assignable = false, Queryable = new string[] { }, AppliesTo = new[] { ValrariaType } }, propertyName);
            Add(new FieldCode(Code, "CAHCNT"), (c) => new StringSchema(AContext, c) { Name = "MetaData", Assignable = false, Queryable = new string[] { }, AppliesTo = new[] { ValrariaType } }, propertyName);
            // Timestamp metadata: required, not assignable and internal.
            Add(new FieldCode(Code, "CATS"), (c) => new MetadataSchema(AContext, c) { ResourceId = null, Name = "Timestamp", Nullable = false, Assignable = false, Internal = true, AppliesTo = new[] { ValrariaType } }, propertyName);

            // Dispatches a definition by TypeId. 60028 and 60025 become UDF properties with their
            // own code prefix and ResourceId. 60029, 60022, 60023 and 60024 become UdfItemSchema
            // fields, and 60041 becomes a CaseStatusSchema. Any other id goes to AddUdfProperty.
            void CaseUDFCallback(UdfDefinitionRecord udfDefinitionRecord)
            {
                // The type pattern also fails for null, so a code with no stored definition adds
                // nothing.
                if (udfDefinitionRecord is UdfDefinitionRecord t && t != null)
                    switch (t.TypeId)
                    {
                        case 60028:
                            Add(new UdfFieldCode(Code, "CA_UDI", t), (c) =>
                            {
                                var p = CreateUdfProperty(c, t);
                                p.ResourceId = "CZuNA";
                                return p;
                            }, propertyName);
                            break;
                        case 60025:
                            Add(new UdfFieldCode(Code, "CA_USL", t), (c) =>
                            {
                                var p = CreateUdfProperty(c, t);
                                p.ResourceId = "CZuOR";
                                return p;
                            }, propertyName);
                            break;
                        case 60029:
                            // These item fields are added under a fixed name rather than the
                            // requested propertyName.
                            Add(new FieldCode(Code, "CCA_URS"), (c) => new UdfItemSchema(AContext, c, ClientType.Case, t) { ResourceId = "CZuPW", Name = "UdfResolution", Nullable = true }, "UdfResolution");
                            break;
                        case 60022:
                            Add(new FieldCode(Code, StringTable.GetString(16571)), (c) => new UdfItemSchema(AContext, c, ClientType.Case, t) { ResourceId = StringTable.GetString(30625), Name = StringTable.GetString(30641), Nullable = true }, StringTable.GetString(16571));
                            break;
                        case 60023:
                            Add(new FieldCode(Code, "CCA_UFU"), (c) => new UdfItemSchema(AContext, c, ClientType.Case, t) { ResourceId = "CZuQX", Name = "UdfFollowUp", Nullable = true, Sortable = false }, "UdfFollowUp");
                            break;
                        case 60024:
                            Add(new FieldCode(Code, "CCA_UFA"), (c) => new UdfItemSchema(AContext, c, ClientType.Case, t) { ResourceId = "CZuRB", Name = "UdfFromActivity", Nullable = true, Sortable = false }, "UdfFromActivity");
                            break;
                        case 60041: // Status
                            // Nullable follows DefaultEntry like the other core fields, so status
                            // is optional only in default-entry mode.
                            Add(new FieldCode(Code, "CAWINLOSS"), (c) => new CaseStatusSchema(AContext, c, t) { Nullable = DefaultEntry, ResourceId = "CZuSC" }, "CAWINLOSS");
                            break;
                        default:
                            AddUdfProperty(propertyName, t);
                            break;
                    }
            }
            // A name without the marker is tried as an alias. On a match, propertyName becomes the
            // type code; otherwise the name is kept as it is.
            if (propertyName != null && ModelHelpers.ToSysLower(propertyName).IndexOf("CA_") < 0)
            {
                var typeCode = MapToTypeCode(propertyName.ToLower());
                if (typeCode != null)
                    propertyName = typeCode;
            }
            if (propertyName == null)
            {
                // Reads all definitions of the two UDF type ids for this client type; the same
                // records are returned through the out parameter.
                DefinitionRecords = AContext.UdfDefinitionAccess.Read((int)clientType, new[] { 60025, 60028 });
                foreach (var t in DefinitionRecords)
                    CaseUDFCallback(t);
            }
            else
            {
                // A name without the marker is loaded only as a type code (an alias after mapping)
                // or as one of the two shared-type codes; any other is neither a UDF nor an alias.
                if (ModelHelpers.SysString.Contains(propertyName, "CA_") || UdfDefinitionRecord.IsUdfCode(propertyName) || propertyName == "cassu" || propertyName == "cawinloss")
                {
                    switch (propertyName)
                    {
                        case "cassu":
                        case "cawinloss":
                            // These two codes are read under client type 33248 instead of this
                            // schema's clientType.
                            CaseUDFCallback(AContext.UdfDefinitionAccess.ReadByCode(33248, propertyName));
                            break;
                        default:
                            CaseUDFCallback(AContext.UdfDefinitionAccess.ReadByCode((int)clientType, propertyName));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Equality against seven string-table entries is case-sensitive, so both callers lowercase
        /// first. Each match returns the type code of its fixed TypeId; an unknown alias returns
        /// null.
        /// </summary>
        private static string MapToTypeCode(string code)
        {
            if (code == StringTable.GetString(30828))
                return UdfDefinitionRecord.TypeId2Code(60028);
            if (code == StringTable.GetString(30811))
                return UdfDefinitionRecord.TypeId2Code(60025);
            if (code == StringTable.GetString(29187))
                return UdfDefinitionRecord.TypeId2Code(60041);
            if (code == StringTable.GetString(29194))
                return UdfDefinitionRecord.TypeId2Code(60029);
            if (code == StringTable.GetString(29200))
                return UdfDefinitionRecord.TypeId2Code(60022);
            if (code == StringTable.GetString(29213))
                return UdfDefinitionRecord.TypeId2Code(60023);
            if (code == StringTable.GetString(29220))
                return UdfDefinitionRecord.TypeId2Code(60024);
            return null;
        }

        /// <summary>
        /// Mirrors AddProperty's name handling so definitions can be fetched ahead of time. A null
        /// list repeats the bulk read of the two UDF type ids.
        /// </summary>
        public override void PreReadDynamicProperties(IEnumerable<string> scodes)
        {
            if (scodes is null)
            {
                AContext.UdfDefinitionAccess.Read((int)clientType, new[] { 60025, 60028 });
                return;
            }
            // A set, so repeated or aliased codes are read once. For {"CA_1", "CA_1", "unknown"},
            // an unmapped "unknown" is dropped and the result is {"CA_1"}.
            var trimcodes = new HashSet<string>();
            foreach (var c in scodes)
            {
                var s = c;
                if (s.IndexOf("CA_") < 0)
                {
                    var typeCode = MapToTypeCode(ModelHelpers.ToSysLower(s));
                    if (typeCode != null)
                        trimcodes.Add(typeCode);
                }
                else
                    trimcodes.Add(s);
            }
            // These two codes are pre-read under client type 33248. They stay in trimcodes, so the
            // next call also asks for them under clientType.
            IEnumerable<string> scodes1 = trimcodes.Where((c) => c == "cassu" || c == "cawinloss");
            // Skips the call when neither code is present.
            if (scodes1.Count() > 0)
                AContext.UdfDefinitionAccess.PreReadByCode(33248, scodes1);
            AContext.UdfDefinitionAccess.PreReadByCode((int)clientType, trimcodes);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // Returns false for null and for values that aren't CaseObject or a subclass of it;
            // only case objects reach DoValidate.
            return (v is null) ? false : (!typeof(CaseObject).IsAssignableFrom(v.GetType())) ? false : DoValidate(v as MxMultiValue, ref msg);
        }

        #region Implementation of Querieable

        /// <summary>
        /// Tests bit 32 of the client-type mask. For 33, 33 &amp; 32 = 32 gives ["Case"]; for 31
        /// the result is an empty list, not null.
        /// </summary>
        public override List<string> GetAppliesTo(int clientType)
        {
            var appliesTo = new List<string>();
            if ((clientType & 32) != 0)
                appliesTo.Add(ValrariaType);
            return appliesTo;
        }

        #endregion
    }
}
