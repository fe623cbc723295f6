/*
 * Describes the opportunity record type to the model layer: which fields an opportunity has, and
 * how each is typed, labelled, secured and queried. AddProperty registers the built-in fields
 * through Add, each with a factory lambda that builds the field's schema. Depending on the
 * requested property name, it then reads user-defined field definitions and registers them through
 * applyUdf. PreReadDynamicProperties batches the same definition reads ahead of time using similar
 * name rules. Two nested schemas turn stored status integers and reason ids into display text, and
 * the reason schema loads its dictionary on first use.
 */
using Valraria.Model.Access;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valraria.Model
{
    /// <summary>
    /// Opportunity schema built on the user-defined-field base: the constructor fixes its identity,
    /// and AddProperty and PreReadDynamicProperties share the type-id and client-type constants
    /// declared below.
    /// </summary>
    public class OpportunitySchema : UdfObjectSchema
    {
        /// <summary>
        /// Type ids of user-defined field definitions that applyUdf registers with a fixed field
        /// code and resource id. The first two are also the only types requested in bulk when no
        /// single property name is given.
        /// </summary>
        private const int UdfTypePrimary = 60025;
        private const int UdfTypeSecondary = 60028;
        private const int UdfTypeSelect = 60045;
        /// <summary>
        /// Client type passed to the definition access, instead of this schema's own clientType,
        /// when certain shared user-defined codes are read. It is used in both AddProperty and
        /// PreReadDynamicProperties.
        /// </summary>
        private const int CombinedUdfClientType = 33248;
        /// <summary>
        /// Mask tested in GetAppliesTo: any client type that has these bits set counts as applying
        /// to opportunities.
        /// </summary>
        private const int OpportunityClientTypeFlag = 32768;

        /// <summary>
        /// Integer field schema that turns a stored status code into its customizable label.
        /// HasOption is switched on in the constructor.
        /// </summary>
        public class StatusSchema : RefIntegerSchema
        {
            public StatusSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
            {
                HasOption = true;
            }

            public override string GetDisplayValue(int value)
            {
                // The customization labels are loaded once on demand, so every Get below reads
                // from a filled cache. Later calls skip the PreRead.
                if (!AContext.CustomizationLabel.Cached)
                    AContext.CustomizationLabel.PreRead(AContext);

                // Codes 0 to 6 each map to a pair of string-table entries handed to
                // CustomizationLabel.Get. Code 1 has a label here even though the Status enum has
                // no member with that value. Any other code, such as 7 or -1, falls through to the
                // empty string.
                switch (value)
                {
                    case 0: return AContext.CustomizationLabel.Get(StringTable.GetString(27890)
                            , StringTable.GetString(30766));
                    case 1: return AContext.CustomizationLabel.Get(StringTable.GetString(27797)
                            , StringTable.GetString(32706));
                    case 2: return AContext.CustomizationLabel.Get(StringTable.GetString(27828)
                            , StringTable.GetString(27734));
                    case 3: return AContext.CustomizationLabel.Get(StringTable.GetString(27738)
                            , StringTable.GetString(27773));
                    case 4: return AContext.CustomizationLabel.Get(StringTable.GetString(27769)
                            , StringTable.GetString(27677));
                    case 5: return AContext.CustomizationLabel.Get(StringTable.GetString(27674)
                            , StringTable.GetString(32628));
                    case 6: return AContext.CustomizationLabel.Get(StringTable.GetString(27707)
                            , StringTable.GetString(32528));
                    default:
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Named status codes. The numbers match the cases in StatusSchema.GetDisplayValue, which
        /// also handles 1.
        /// </summary>
        public enum Status
        {
            New = 0,
            InProgress = 2,
            Won = 3,
            Lost = 4,
            Abandoned = 5,
            Suspended = 6,
        }

        /// <summary>
        /// Long-valued field schema for reason ids. It keeps an id-to-text dictionary, filled from
        /// the field option access on first use or directly through Cache.
        /// </summary>
        public class ReasonSchema : RefLongSchema
        {
            /// <summary>
            /// Null until Cache runs. Cached only reports whether the dictionary exists, so an
            /// empty dictionary still counts as cached and is never reloaded.
            /// </summary>
            protected Dictionary<long, string> map;

            public bool Cached
            {
                get
                {
                    return map != null;
                }
            }

            public ReasonSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
            {
                HasOption = true;
                map = null;
            }

            public override string GetDisplayValue(long value)
            {
                // The first lookup opens a field option access, reads the reasons and disposes the
                // access when the using block ends. Later lookups reuse the map without touching
                // the access again.
                if (!Cached)
                {
                    using (Valraria.Model.Access.IFieldOptionAccess a = AContext.CreateAccess<Valraria.Model.Access.IFieldOptionAccess>())
                    {
                        Cache(a.ReadReasons());
                    }
                }

                string r;
                // An id that is not in the map gives an empty string rather than an error.
                if (map.TryGetValue(value, out r))
                    return r;
                return string.Empty;
            }

            /// <summary>
            /// Reverse lookup from display text to reason id, using the same lazy load as
            /// GetDisplayValue.
            /// </summary>
            public long DisplayValue2Value(string dv)
            {
                if (!Cached)
                {
                    using (Valraria.Model.Access.IFieldOptionAccess a = AContext.CreateAccess<Valraria.Model.Access.IFieldOptionAccess>())
                    {
                        Cache(a.ReadReasons());
                    }
                }

                // Scans the map and takes the first entry whose text matches under
                // SysString.Equal. With no match, FirstOrDefault returns a default pair, so the
                // result is 0. If two ids share the same text, whichever enumerates first is
                // returned.
                var pair = map.FirstOrDefault(c => ModelHelpers.SysString.Equal(c.Value, dv));
                return pair.Key;
            }

            /// <summary>
            /// Replaces any earlier map with a new one built from the tuples. Only the first item
            /// (id) and second item (text) are kept; the third item is not used.
            /// </summary>
            public void Cache(IEnumerable<Tuple<long, string, int>> reasons)
            {
                map = new Dictionary<long, string>();
                foreach (var i in reasons)
                {
                    // Dictionary.Add throws on a repeated id. Because map was already assigned
                    // above, a duplicate leaves a partly filled map in place, and that map then
                    // counts as cached.
                    map.Add(i.Item1, i.Item2);
                }
            }
        }

        public override string ValrariaType
        {
            get
            {
                return StringTable.GetString(31748);
            }
        }

        /// <summary>
        /// Hands ClientType.Opportunity to the base constructor and marks the schema as an entry
        /// type named OPPORTUNITY, with its description resource id.
        /// </summary>
        public OpportunitySchema(IAccessContext ctx, FieldCode code) : base(ctx, code, Valraria.Model.ClientType.Opportunity)
        {
            // CurrentVersion is a static field, so its initializer has already run before this
            // instance constructor reads it.
            Version = CurrentVersion;
            Entry = true;
            ResourceId = "ID_OPPORTUNITY_CLASS_DESCRIPTION";
            Name = "OPPORTUNITY";
        }

        public static VersionInfo CurrentVersion = new VersionInfo(0, 12);

        /// <summary>
        /// Returns the COMPANY property's string value when o has one, and an empty string when it
        /// does not. Null is returned only when o itself is null. The loop body returns on its
        /// first pass, so it runs at most once.
        /// </summary>
        public string GetDisplayValue(IOpportunityObject o)
        {
            for (var i = o; i != null; )
            {
                if (o.HasPropertyValue("COMPANY"))
                {
                    return o.Property<IStringValue>("COMPANY").Value;
                }
                else
                {
                    return "";
                }
            }

            return null;
        }


        /// <summary>
        /// Builds an OpportunityObject when T can hold one, for example OpportunityObject itself or
        /// a type it derives from or implements. For any other T the result is default(T), which is
        /// null for the reference types the as cast requires.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(OpportunityObject)))
                return new OpportunityObject(this) as T;
            return default(T);
        }

        /// <summary>
        /// Builds the schema-level security status from the OP_SEC_STATUS property's schema. It
        /// then fills the four flags by asking the opportunity security handler once per flag.
        /// </summary>
        internal override ISecStatus GetDefaultSecStatus()
        {
            var s = this["OP_SEC_STATUS"].CreateObject<SecStatusField>();
            s.CanCreate = AContext.Security.OpportunityHandler.CanCreate();
            s.CanRead = AContext.Security.OpportunityHandler.CanRead();
            s.CanUpdate = AContext.Security.OpportunityHandler.CanUpdate();
            s.CanDelete = AContext.Security.OpportunityHandler.CanDelete();
            return s;
        }

        /// <summary>
        /// Two sales-team related field codes get narrower rights unless the caller may change the
        /// team. Every other field follows the base rule.
        /// </summary>
        internal override ISecStatus CreatePropertySecStatus(SecStatusSchema menu, MxFieldSchema schema, ISecStatus status, IMultiValue o)
        {
            // Matches either of two field codes, one of them OP_SL_TEAM, which is registered in
            // AddProperty with its own SalesTeamSchema.
            if (schema.Code.Any(new string[] { StringTable.GetString(28502), "OP_SL_TEAM" }))
            {
                // Only status objects of the opportunity-specific type carry CanUpdateSalesTeam.
                // Any other status type skips this check and goes on to the role test.
                var secf = status as OpportunitySecStatusField;
                if (secf != null && secf.CanUpdateSalesTeam)
                    return status;

                // The sales manager role keeps the incoming status unchanged, whatever the status
                // object's own flag says.
                if (AContext.Security.Role.SalesManager)
                    return status;

                // Neither condition held, so a clone is returned with its first two arguments left
                // null and its last two set to false.
                return status.Clone(default(bool?), default(bool?), false, false);
            }
            return base.CreatePropertySecStatus(menu, schema, status, o);
        }

        /// <summary>
        /// Convenience overload that throws away the definition records the full overload reports.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            IEnumerable<UdfDefinitionRecord> recs;
            AddProperty(propertyName, includeLabels, out recs);
        }

        /// <summary>
        /// Registers the built-in opportunity fields first, then the user-defined fields selected
        /// by propertyName. DefinitionRecords is assigned only when propertyName is null, and then
        /// holds every definition read in bulk; otherwise it stays null.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels, out IEnumerable<UdfDefinitionRecord> DefinitionRecords)
        {
            DefinitionRecords = null;

            // The entry id key differs between normal and default entries. Default entries add the
            // DF extra code, use a different key name and build OpportunityDefaultKey values.
            if (!DefaultEntry)
            {
                // Entry ID
                Add(new FieldCode(this.Code, "ENTRYID"),
                    c =>
                    {
                        // Entry key that builds OpportunityKey values, is sortable and supports
                        // the listed text comparisons.
                        var key = new MxEntityKeySchema(StringTable.GetString(25572), AContext, c, i => new OpportunityKey(i))
                        {
                            AppliesTo = new string[] { "OPPORTUNITY" },
                            ResourceId = "ID_COMPANY",
                            Name = StringTable.GetString(18358),
                            Queryable = new string[] { "CONTAINS", "ENDSWITH", "EQUALS", "LIKE", "NOTCONTAINS", "NOTLIKE" },
                            Sortable = true,
                        };
                        return key;
                    },
                    propertyName);
            }
            else
            {
                Add(new FieldCode(this.Code, "ENTRYID", new string[] { "DF" }),
                    c =>
                    {
                        var key = new MxEntityKeySchema(StringTable.GetString(25481), AContext, c, i => new OpportunityDefaultKey(i))
                        {
                            AppliesTo = new string[] { "OPPORTUNITY" },
                            ResourceId = "ID_COMPANY",
                            Name = StringTable.GetString(18358),
                            Queryable = new string[] { "CONTAINS", "ENDSWITH", "EQUALS", "LIKE", "NOTCONTAINS", "NOTLIKE" },
                            Sortable = true,
                        };
                        return key;
                    },
                    propertyName);
            }


            // ABENTRY
            Add(new FieldCode(this.Code, "OPABENTRY", new string[] { StringTable.GetString(16529) }),
                c =>
                {
                    // Key to the linked address-book entry, marked Internal only on default
                    // entries.
                    var assoc = new MxEntityKeySchema("OPABENTRY", AContext, c, i => new AbEntryKey(i))
                    {
                        AppliesTo = new string[] { "OPPORTUNITY" },
                        ResourceId = "ID_CONTACT",
                        Name = "ABENTRY",
                        Internal = DefaultEntry,
                    };
                    return assoc;
                },
                propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(16642)),
                c =>
                {
                    // Schema of the linked entry itself. It cannot be assigned directly, offers
                    // options, and is marked Internal only on default entries.
                    var assoc = new AbEntrySchema(AContext, c, Valraria.Model.ClientType.AbEntry)
                    {
                        AppliesTo = new string[] { "OPPORTUNITY" },
                        ResourceId = "ID_CONTACT",
                        Name = "ABENTRY",
                        Assignable = false,
                        Internal = DefaultEntry,
                        HasOption = true
                    };
                    return assoc;
                },
                propertyName);

            // DIVISION
            Add(new FieldCode(this.Code, StringTable.GetString(29347)) { MaxID = StringTable.GetString(29347) },
                c =>
                {
                    // The division key reuses the OPABENTRY key name and the AbEntryKey factory,
                    // but under its own field code, resource id and name. It is nullable.
                    var key = new MxEntityKeySchema("OPABENTRY", AContext, c, i => new AbEntryKey(i))
                    {
                        AppliesTo = new string[] { "OPPORTUNITY" },
                        ResourceId = "ID_DIVISION",
                        Name = "DIVISION",
                        Nullable = true,
                    };
                    return key;
                },
                propertyName);

            Add(new FieldCode(this.Code, "DIVISION") { MaxID = StringTable.GetString(29347) },
                c =>
                {
                    // DIVISION uses the same MaxID as the division key above, together with a
                    // nullable, non-assignable schema built with ClientType.Contact.
                    var assoc = new AbEntrySchema(AContext, c, Valraria.Model.ClientType.Contact)
                    {
                        AppliesTo = new string[] { "OPPORTUNITY" },
                        ResourceId = "ID_DIVISION",
                        Name = "DIVISION",
                        Nullable = true,
                        Assignable = false,
                        HasOption = true
                    };
                    return assoc;
                },
                propertyName);

            Add(new FieldCode(this.Code, "DESCRIPTION"),
                c =>
                {
                    // Description is sortable and offers options. It is nullable only on default
                    // entries.
                    var str = new StringSchema(AContext, c)
                    {
                        AppliesTo = new string[] { "OPPORTUNITY" },
                        ResourceId = "ID_OPPORTUNITY_DESCR",
                        Name = "DESCRIPTION",
                        HasOption = true,
                        Sortable = true,
                        Nullable = DefaultEntry,
                    };
                    return str;
                },
                propertyName);

            // classification
            Add(new FieldCode(this.Code, "CLASSIFICATION") { MaxID = "OP_EXCEPT_CODE_EXPLANATION" },
                c =>
                {
                    // Classification string, nullable only on default entries. Its MaxID names the
                    // exception explanation field registered further down.
                    var str = new StringSchema(AContext, c)
                    {
                        AppliesTo = new string[] { "OPPORTUNITY" },
                        ResourceId = "ID_OPPORTUNITY_CLASSIFICATION",
                        Name = "CLASSIFICATION",
                        Nullable = DefaultEntry
                    };
                    return str;
                },
                propertyName);

            // OP_STATUS
            Add(new FieldCode(this.Code, "OP_STATUS"),
            c =>
            {
                // Status uses StatusSchema, so stored codes are shown through the customization
                // labels.
                var o = new StatusSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_STATUS",
                    Name = "OP_STATUS",
                    Sortable = true,
                    Internal = DefaultEntry
                };
                return o;
            },
            propertyName);

            // OP_AMT
            Add(new FieldCode(this.Code, "OP_AMT"),
            c =>
            {
                // Main amount, sortable, and nullable only on default entries.
                var c2 = new CurrencySchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_AMOUNT",
                    Name = "OP_AMT",
                    Sortable = true,
                    Nullable = DefaultEntry
                };
                return c2;
            },
            propertyName);


            // OP_TOTAL_WT_AMT
            Add(new FieldCode(this.Code, "OP_TOTAL_WT_AMT"),
            c =>
            {
                // Two weighted-total currency fields follow, both with Corporate set to false.
                // They differ in code, resource id and name, and in whether DefaultEntry makes
                // them Internal or Nullable.
                var c2 = new CurrencySchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_WEIGHT_TOTAL",
                    Name = StringTable.GetString(32315),
                    Corporate = false,
                    Sortable = true,
                    Internal = DefaultEntry,
                    HasOption = true
                };
                return c2;
            },
            propertyName);

            // OP_TTL_WT_AMT
            Add(new FieldCode(this.Code, "OP_TTL_WT_AMT"),
            c =>
            {
                var c2 = new CurrencySchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_WEIGHT_TOTAL96",
                    Name = StringTable.GetString(28594),
                    Corporate = false,
                    Sortable = true,
                    Nullable = DefaultEntry,
                    HasOption = true
                };
                return c2;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(28594)),
            c =>
            {
                // Internal, non-assignable copy whose field code is the same string-table entry
                // used as the name of OP_TTL_WT_AMT just above.
                var c2 = new CurrencySchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25329),
                    Name = StringTable.GetString(28594),
                    Corporate = false,
                    Assignable = false,
                    Sortable = true,
                    Internal = true,
                    HasOption = true
                };
                return c2;
            },
            propertyName);

            // OP_EST_AMT
            Add(new FieldCode(this.Code, "OP_EST_AMT"),
            c =>
            {
                // Estimated amount, internal and not assignable.
                var c2 = new CurrencySchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25329),
                    Name = StringTable.GetString(25225),
                    Assignable = false,
                    Internal = true
                };
                return c2;
            },
            propertyName);

            // OP_COMPLETE_DT
            Add(new FieldCode(this.Code, "OP_COMPLETE_DT"),
            c =>
            {
                // Completion date. The duration field registered later finds this schema through
                // GetProperty("OP_COMPLETE_DT"), so changing this code breaks that link.
                var d = new DateTimeSchema(AContext.DateTimeContext, AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_COMPLETION",
                    Name = StringTable.GetString(16391),
                    AllowTime = -1,
                    Nullable = true,
                    Sortable = true,
                    Internal = DefaultEntry
                };
                return d;
            },
            propertyName);

            // OP_LAST_SL_DT
            Add(new FieldCode(this.Code, "OP_LAST_SL_DT", new string[] { StringTable.GetString(28109) }),
            c =>
            {
                // Date of sale, nullable and sortable, with an extra code taken from the string
                // table.
                var d = new DateTimeSchema(AContext.DateTimeContext, AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_DATE_OF_SALE",
                    Name = StringTable.GetString(25175),
                    AllowTime = -1,
                    Nullable = true,
                    Sortable = true,
                    Internal = DefaultEntry,
                };
                return d;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(17705)),
            c =>
            {
                // Two pairs follow, each made of a Uid field and a non-nullable, sortable date
                // field. All their codes and names come from the string table.
                var s = new UidSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25178),
                    Name = StringTable.GetString(17705),
                    HasOption = true,
                    Sortable = true,
                };
                return s;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(17713)),
            c =>
            {
                var d = new DateTimeSchema(AContext.DateTimeContext, AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25202),
                    Name = StringTable.GetString(31616),
                    Nullable = false,
                    Sortable = true
                };
                return d;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(17606)),
            c =>
            {
                var s = new UidSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25111),
                    Name = StringTable.GetString(31088),
                    HasOption = true,
                    Sortable = true
                };
                return s;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(17609)),
            c =>
            {
                var d = new DateTimeSchema(AContext.DateTimeContext, AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25130),
                    Name = StringTable.GetString(32181),
                    Nullable = false,
                    Sortable = true
                };
                return d;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(28126)) { MaxID = StringTable.GetString(28132) },
            c =>
            {
                // Internal, non-assignable string field. Its MaxID is the same string-table code
                // that applyUdf uses as the field code for the select-type user-defined field.
                var s = new StringSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25033),
                    Name = StringTable.GetString(28126),
                    Assignable = false,
                    Internal = true,
                    HasOption = true
                };
                return s;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(28502), new string[] { StringTable.GetString(28131) }) { MaxID = StringTable.GetString(28131) },
            c =>
            {
                // This field code is one of the two that CreatePropertySecStatus restricts. Its
                // MaxID equals its extra code, and it is nullable only on default entries.
                var s = new UidSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25056),
                    Name = StringTable.GetString(28502),
                    Nullable = DefaultEntry,
                    HasOption = true
                };
                return s;
            },
            propertyName);

            // OP_SL_TEAM
            Add(new FieldCode(this.Code, "OP_SL_TEAM", new string[] { StringTable.GetString(28150) }),
            c =>
            {
                // Sales team members. Write access to this field is narrowed per object in
                // CreatePropertySecStatus.
                var s = new SalesTeamSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_TEAM_MEMBERS",
                    Name = StringTable.GetString(24976),
                    HasOption = true,
                    Sortable = true,
                    Nullable = DefaultEntry
                };
                return s;
            },
            propertyName);

            // OP_LAST_MDFY
            Add(new FieldCode(this.Code, "OP_LAST_MDFY"),
            c =>
            {
                var s = new StringSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_LASTMODIFIEDBY",
                    Name = StringTable.GetString(25022),
                    HasOption = true,
                    Nullable = DefaultEntry
                };
                return s;
            },
            propertyName);

            // OP_SEC_STATUS
            Add(new FieldCode(this.Code, "OP_SEC_STATUS", new string[] { StringTable.GetString(32062) }),
            c =>
            {
                // Security status field: not assignable, with an empty Queryable list.
                // GetDefaultSecStatus creates its value objects through this property's schema.
                var s = new OpportunitySecStatusSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_SECURITY_STATUS",
                    Name = StringTable.GetString(24923),
                    Assignable = false,
                    Queryable = new string[0],
                };
                return s;
            },
            propertyName);

            // OP_SL_PROCESS
            Add(new FieldCode(this.Code, "OP_SL_PROCESS"),
            c =>
            {
                // Sales process setup key, nullable and without options.
                var assoc = new MxEntityKeySchema("OP_SL_PROCESS", AContext, c, i => new SalesProcessSetupKey(i))
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_SALES_PROCESSES",
                    Name = StringTable.GetString(16599),
                    Nullable = true,
                    HasOption = false,
                };
                return assoc;
            },
            propertyName);

            // OP_SL_PHASE
            Add(new FieldCode(this.Code, "OP_SL_PHASE"),
            c =>
            {
                // Non-assignable, non-queryable schema of the process setup. It is declared as
                // MxFieldSchema but built as SalesProcessSetupSchema.
                MxFieldSchema s = new SalesProcessSetupSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(24845),
                    Name = StringTable.GetString(16599),
                    Nullable = true,
                    Assignable = false,
                    Queryable = new string[0],
                    HasOption = true
                };

                return s;
            },
            propertyName);

            // OP_SL_STAGE
            Add(new FieldCode(this.Code, "OP_SL_STAGE"),
            c =>
            {
                // Sales stage setup key, nullable and without options. It shares its resource id
                // and name with the stage fields below.
                var assoc = new MxEntityKeySchema("OP_SL_STAGE", AContext, c, i => new SalesStageSetupKey(i))
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25033),
                    Name = StringTable.GetString(28126),
                    Nullable = true,
                    HasOption = false,
                };
                return assoc;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(28085)),
            c =>
            {
                // Non-assignable, non-queryable schema of the stage setup, built as
                // SalesStageSetupSchema.
                MxFieldSchema s = new SalesStageSetupSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25033),
                    Name = StringTable.GetString(28126),
                    Nullable = true,
                    Assignable = false,
                    Queryable = new string[0],
                    HasOption = true
                };

                return s;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(27973)),
            c =>
            {
                // Sales process key whose field code the OP_PROCESS_DT schema names as its
                // Associated field.
                var assoc = new MxEntityKeySchema(StringTable.GetString(27973), AContext, c, i => new SalesProcessKey(i))
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_SALES_PROCESSES",
                    Name = StringTable.GetString(24878),
                    Nullable = true,
                    Assignable = false,
                    HasOption = false,
                    Queryable = new string[0],
                    Internal = DefaultEntry
                };
                return assoc;
            },
            propertyName);

            // OP_PROCESS_DT
            Add(new FieldCode(this.Code, "OP_PROCESS_DT"),
            c =>
            {
                // Associated is built from this schema's FID and the same string-table code as the
                // key registered just above, which ties this process schema to that key.
                var p = new SalesProcessSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(24845),
                    Name = StringTable.GetString(16599),
                    Nullable = true,
                    Assignable = false,
                    Queryable = new string[0],
                    HasOption = true,
                    Associated = FieldCode.BuildScode(this.Code.FID, StringTable.GetString(27973)),
                    Internal = DefaultEntry
                };
                return p;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(27994)),
            c =>
            {
                // Sales stage key, read-only and not queryable. OP_ST_DT below names its field
                // code as Associated.
                var assoc = new MxEntityKeySchema(StringTable.GetString(24775), AContext, c, i => new SalesStageKey(i))
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25033),
                    Name = StringTable.GetString(28126),
                    Nullable = true,
                    Assignable = false,
                    Queryable = new string[0],
                    HasOption = false,
                    Internal = DefaultEntry
                };
                return assoc;
            },
            propertyName);

            // OP_ST_DT
            Add(new FieldCode(this.Code, "OP_ST_DT"),
            c =>
            {
                // Same pairing as OP_PROCESS_DT: Associated points at the stage key registered
                // just above.
                var p = new SalesStageSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(25033),
                    Name = StringTable.GetString(28126),
                    Nullable = true,
                    Assignable = false,
                    Queryable = new string[0],
                    HasOption = true,
                    Associated = FieldCode.BuildScode(this.Code.FID, StringTable.GetString(27994)),
                    Internal = DefaultEntry,
                };
                return p;
            },
            propertyName);

            //OP_DAYS_STAGE_DUR
            Add(new FieldCode(this.Code, "OP_DAYS_STAGE_DUR"),
            c =>
            {
                // Duration counted in days. Format, Method and the eight query operators are
                // string-table entries shared with the second duration field further down.
                var c2 = new DurationSchema(AContext, c, DurationPrecission.Days)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_DURATION_IN_STAGE",
                    Name = StringTable.GetString(24818),
                    Format = StringTable.GetString(24716),
                    Method = StringTable.GetString(24718),
                    Queryable = new string[] {
                        StringTable.GetString(18245), StringTable.GetString(18241),
                        StringTable.GetString(31430), StringTable.GetString(31426),
                        StringTable.GetString(31438), StringTable.GetString(31434),
                        StringTable.GetString(31543), StringTable.GetString(31550)
                    },
                    Nullable = true,
                    Assignable = false,
                    Sortable = true,
                    Internal = DefaultEntry,
                };
                return c2;
            },
            propertyName);

            // OP_EXCEPT_CD
            Add(new FieldCode(this.Code, "OP_EXCEPT_CD"),
            c =>
            {
                // Exception code enumeration whose items are AbEntryKey values under a child field
                // code of this one. Only two query operators are allowed.
                var s = new MxEntityKeyEnum2Schema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    Item = new KeySchema(AContext, new FieldCode(c, StringTable.GetString(30915)), i => new AbEntryKey(i)),
                    ResourceId = "ID_OPPORTUNITY_EXCEPTION",
                    Nullable = true,
                    Queryable = new string[] { StringTable.GetString(18245), StringTable.GetString(18253) },
                    HasOption = false,
                };
                return s;
            },
            propertyName);


            // OP_EXCEPT_CODE_EXPLANATION
            Add(new FieldCode(this.Code, "OP_EXCEPT_CODE_EXPLANATION") { MaxID = StringTable.GetString(27938) },
            c =>
            {
                // Explanation text for the exception code. It is nullable, and Internal only on
                // default entries.
                var s = new StringSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_EXCEPTION_EXPLANATION",
                    Name = StringTable.GetString(24649),
                    Nullable = true,
                    Internal = DefaultEntry
                };
                return s;
            },
            propertyName);

            // OP_REASON
            Add(new FieldCode(this.Code, "OP_REASON"),
            c =>
            {
                // Reason id. ReasonSchema turns it into text by loading the reason list from the
                // field option access.
                var o = new ReasonSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_OPPORTUNITY_REASON",
                    Name = "OP_REASON",
                    Nullable = true,
                    Internal = DefaultEntry
                };
                return o;
            },
            propertyName);

            // OP_REASON_DESCR
            Add(new FieldCode(this.Code, "OP_REASON_DESCR"),
            c =>
            {
                // Read-only reason text with no query operators. Its properties are set after
                // construction, and no resource id is given.
                StringSchema s = new StringSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                };

                s.Name = StringTable.GetString(16412);
                s.Assignable = false;
                s.Queryable = new string[0];

                return s;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(27964)) { MaxID = StringTable.GetString(27960) },
            c =>
            {
                // Duration tied to the completion date: GetProperty("OP_COMPLETE_DT") looks up the
                // schema registered above. If the result is not a DateTimeSchema, the as cast
                // passes null.
                var c2 = new DurationSchema(AContext, c, GetProperty("OP_COMPLETE_DT") as DateTimeSchema, DurationPrecission.Days)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = StringTable.GetString(24691),
                    Name = StringTable.GetString(24594),
                    Format = StringTable.GetString(24716),
                    Method = StringTable.GetString(24718),
                    Queryable = new string[] {
                        StringTable.GetString(18245), StringTable.GetString(18241),
                        StringTable.GetString(31430), StringTable.GetString(31426),
                        StringTable.GetString(31438), StringTable.GetString(31434),
                        StringTable.GetString(31543), StringTable.GetString(31550)
                    },
                    Nullable = true,
                    Assignable = false,
                    Sortable = true,
                    Internal = DefaultEntry,
                };
                return c2;
            },
            propertyName);

            Add(new FieldCode(this.Code, StringTable.GetString(16467)),
            c =>
            {
                // Metadata field: internal, not nullable, not assignable, and with no resource id.
                var m = new MetadataSchema(AContext, c)
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    Name = StringTable.GetString(16467),
                    ResourceId = null,
                    Nullable = false,
                    Assignable = false,
                    Internal = true
                };
                return m;
            },
            propertyName);

            // CAMPAIGN
            Add(new FieldCode(this.Code, "CAMPAIGN") { MaxID = StringTable.GetString(27855) },
            c =>
            {
                // Campaign key. It is assignable and sortable, but always marked Internal.
                var assoc = new MxEntityKeySchema("CAMPAIGN", AContext, c, i => new CampaignKey(i))
                {
                    AppliesTo = new string[] { "OPPORTUNITY" },
                    ResourceId = "ID_CAMPAIGN",
                    Name = StringTable.GetString(26567),
                    Nullable = true,
                    Assignable = true,
                    Sortable = true,
                    HasOption = false,
                    Internal = true
                };
                return assoc;
            },
            propertyName);

            // Registers the schema for one user-defined field definition, and skips a null record.
            // The three known type ids each get a fixed field code and resource id. Any other type
            // goes through AddUdfProperty.
            Action<UdfDefinitionRecord> applyUdf = rec =>
            {
                if (rec == null)
                    return;

                switch (rec.TypeId)
                {
                    case UdfTypePrimary:
                        // Each special type pairs its own string-table field code with the record
                        // through UdfFieldCode. CreateUdfProperty builds the schema, and its
                        // resource id is then overwritten.
                        Add(new UdfFieldCode(this.Code, StringTable.GetString(32064), rec),
                            c =>
                            {
                                MxFieldSchema s = CreateUdfProperty(c, rec);
                                s.ResourceId = StringTable.GetString(26585);
                                return s;
                            },
                            propertyName);
                        return;
                    case UdfTypeSecondary:
                        Add(new UdfFieldCode(this.Code, StringTable.GetString(32073), rec),
                            c =>
                            {
                                MxFieldSchema s = CreateUdfProperty(c, rec);
                                s.ResourceId = StringTable.GetString(26610);
                                return s;
                            },
                            propertyName);
                        return;
                    case UdfTypeSelect:
                        Add(new UdfFieldCode(this.Code, StringTable.GetString(28132), rec),
                            c =>
                            {
                                // The select type is treated as a StringEnumSchema and limited to
                                // a single selection.
                                StringEnumSchema s = CreateUdfProperty(c, rec) as StringEnumSchema;
                                s.ResourceId = StringTable.GetString(26506);
                                s.SingleSelect = true;
                                return s;
                            },
                            propertyName);
                        return;
                    default:
                        AddUdfProperty(propertyName, rec);
                        return;
                }
            };

            // Names containing this prefix denote user-defined fields. A name without it may be
            // one of three aliases, which are rewritten to the code for a special type.
            string ownerPrefix = StringTable.GetString(30814);
            if (propertyName != null && propertyName.IndexOf(ownerPrefix) < 0)
            {
                // The lower-cased name is compared with each alias. A name that matches none is
                // left exactly as it was.
                string lower = ModelHelpers.ToSysLower(propertyName);
                if (lower == StringTable.GetString(30811))
                    propertyName = UdfDefinitionRecord.TypeId2Code(UdfTypePrimary);
                else if (lower == StringTable.GetString(30828))
                    propertyName = UdfDefinitionRecord.TypeId2Code(UdfTypeSecondary);
                else if (lower == StringTable.GetString(27864))
                    propertyName = UdfDefinitionRecord.TypeId2Code(UdfTypeSelect);
            }

            // No name given: every primary and secondary definition for this client type is read,
            // registered and returned through DefinitionRecords. Only those two type ids are
            // requested.
            if (propertyName == null)
            {
                DefinitionRecords = AContext.UdfDefinitionAccess.Read((int)clientType, new int[] { UdfTypePrimary, UdfTypeSecondary });
                foreach (UdfDefinitionRecord rec in DefinitionRecords)
                {
                    applyUdf(rec);
                }
                return;
            }

            // A name that still lacks the prefix at this point adds no user-defined field.
            if (ModelHelpers.SysString.Contains(propertyName, ownerPrefix))
            {
                // Three codes, matched without regard to case, are read under
                // CombinedUdfClientType. Every other prefixed code is read under this schema's
                // clientType. A null result is ignored by applyUdf.
                if (ModelHelpers.CaselessSysEqual(propertyName, new string[] { StringTable.GetString(30836), StringTable.GetString(30727), StringTable.GetString(27879) }))
                {
                    applyUdf(AContext.UdfDefinitionAccess.ReadByCode(CombinedUdfClientType, propertyName));
                    return;
                }
                applyUdf(AContext.UdfDefinitionAccess.ReadByCode((int)clientType, propertyName));
            }
        }

        /// <summary>
        /// Warms the definition lookups ahead of AddProperty calls. A null list reads all primary
        /// and secondary definitions for the client type, and the result is not kept here.
        /// </summary>
        public override void PreReadDynamicProperties(IEnumerable<string> scodes)
        {
            if (scodes != null)
            {
                HashSet<string> ids = new HashSet<string>();
                foreach (var c in scodes)
                {
                    var code = c;
                    // Codes containing the user-defined prefix are kept as given. The HashSet
                    // drops repeated codes.
                    var di = code.IndexOf(StringTable.GetString(30814));
                    if (di >= 0)
                    {
                        ids.Add(code);
                        continue;
                    }

                    // Only the primary and secondary aliases are mapped here. Other names without
                    // the prefix are not collected.
                    var lower = ModelHelpers.ToSysLower(code);
                    if (lower == StringTable.GetString(30811))
                        ids.Add(UdfDefinitionRecord.TypeId2Code(UdfTypePrimary));
                    else if (lower == StringTable.GetString(30828))
                        ids.Add(UdfDefinitionRecord.TypeId2Code(UdfTypeSecondary));
                }
                // Exact, case-sensitive match against two of the shared codes. The query is lazy,
                // so it is evaluated again each time it is enumerated, starting with Count.
                IEnumerable<string> toread = ids.Where(c => c == StringTable.GetString(30836) || c == StringTable.GetString(30727));
                if (toread.Count() > 0)
                    AContext.UdfDefinitionAccess.PreReadByCode(CombinedUdfClientType, toread);
                // All collected ids, the shared ones included, are also pre-read under this
                // schema's clientType. This call runs even when the set is empty.
                AContext.UdfDefinitionAccess.PreReadByCode((int)clientType, ids);
            }
            else
                AContext.UdfDefinitionAccess.Read((int)clientType, new int[] { UdfTypePrimary, UdfTypeSecondary });
        }

        /// <summary>
        /// Example: 32768 | 4 gives a non-zero AND, so the list holds OPPORTUNITY; 4 alone gives 0
        /// and an empty list. A list is returned in both cases, never null.
        /// </summary>
        public override List<string> GetAppliesTo(int clientType)
        {
            List<string> appliesTo = new List<string>();

            if ((clientType & OpportunityClientTypeFlag) != 0)
            {
                appliesTo.Add("OPPORTUNITY");
            }

            return appliesTo;
        }

        /// <summary>
        /// Accepts only an OpportunityObject or a subclass of it. Null or any other value type
        /// returns false without touching msg. Otherwise DoValidate decides, with msg passed
        /// through by reference.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;

            if (!typeof(OpportunityObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }

        #region Field code translations

        /// <summary>
        /// Adds nothing to the base label lookup.
        /// </summary>
        public override string GetFieldLabel(FieldCode code)
        {
            return base.GetFieldLabel(code);
        }

        #endregion

    }
}
