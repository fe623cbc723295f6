/*
 * Describes a lead's status value: an integer status code, a nullable key, an "RW" text that
 * cannot be assigned, and a creation timestamp. AddProperty registers these properties in that
 * order, and CreateObject and Validate tie the schema to LeadStatus objects. The Status enum,
 * together with Data2Status and Status2DisplayValue, turns stored integers into states and states
 * into display labels. Most labels come from the access context's customization labels, which are
 * read on first use.
 */
using Valraria.Data;
using System;
using System.Linq;
using Valraria.Model;

namespace Valraria.Model
{
    public class LeadStatusSchema : MxMultiValueSchema
    {
        #region properties

        public override string ValrariaType
        {
            get { return @"Valraria.Schema.ProcStatL"; }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Static version that each new instance takes as its Version in the constructor.
        /// </summary>
        public static VersionInfo CurrentVersion = new VersionInfo(0, 2);

        /// <summary>
        /// Context kept for building the CreatedOn metadata schema and for label lookups in
        /// Status2DisplayValue.
        /// </summary>
        protected IAccessContext context;

        public LeadStatusSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, @"Status", code)
        {
            context = ctx;
            Version = CurrentVersion;
        }

        #endregion

        #region methods

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            MxFieldSchema fsch;

            // The status code is a sortable integer whose values follow the Status enum.
            fsch = Add(new FieldCode(Code, @"Status"), nextCode =>
            {
                return new IntegerSchema(AContext, nextCode)
                {
                    Sortable = true,
                };
            },
            propertyName);

            fsch = Add(new FieldCode(Code, @"Lcode"), nextCode =>
            {
                // This key is nullable, and its values are built as ProcessStageSetupKey.
                return new MxEntityKeySchema(@"Lead key", AContext, nextCode, key => new ProcessStageSetupKey(key))
                {
                    Nullable = true,
                };
            },
            propertyName);

            fsch = Add(new FieldCode(Code, @"RW"), nextCode =>
            {
                var schema = new StringSchema(AContext, nextCode);

                schema.Sortable = false;
                schema.Queryable = new string[0];
                schema.Assignable = false;
                schema.HasOption = false;

                return schema;
            },
            propertyName);

            fsch = Add(new FieldCode(Code, @"CreatedOn"), nextCode =>
            {
                // The creation timestamp is metadata that is required, cannot be assigned, and is
                // marked internal.
                return new MetadataSchema(context, nextCode)
                {
                    Name = @"CreatedOn",
                    ResourceId = null,
                    Nullable = false,
                    Assignable = false,
                    Internal = true,
                };
            },
            propertyName);
        }

        /// <summary>
        /// Status values offer only comparison operators, each listed in two forms.
        /// </summary>
        public override string[] GetDefaultOperators()
        {
            return new string[]
            {
                @"EQ",
                @"IEQ",
                @"LE",
                @"ILE",
                @"LT",
                @"ILT",
                @"GE",
                @"IGE",
                @"GT",
                @"IGT",
            };
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
            {
                return false;
            }

            // Only a LeadStatus or a subclass gets past this check; null or any other type fails.
            if (typeof(LeadStatus).IsAssignableFrom(v.GetType()) == false)
            {
                return false;
            }

            return DoValidate(v as MxMultiValue, ref msg);
        }

        public override T CreateObject<T>()
        {
            // Only LeadStatus can be created here; any other type yields the default value.
            if (typeof(T).IsAssignableFrom(typeof(LeadStatus)))
            {
                return new LeadStatus(this) as T;
            }

            return default(T);
        }

        /// <summary>
        /// Empty (-1) has no case in Data2Status, so that method never returns it from a stored
        /// value.
        /// </summary>
        public enum Status
        {
            Unqualified = 0,
            Active = 1,
            Converted = 2,
            Archived = 3,
            Empty = -1,
        }

        public static Status Data2Status(int value)
        {
            switch (value)
            {
                // The default label shares the branch of case 0, so any value outside 1 to 3
                // becomes Unqualified; for example, both -1 and 7 give Unqualified.
                default:
                case 0:
                    return LeadStatusSchema.Status.Unqualified;

                case 1:
                    return LeadStatusSchema.Status.Active;

                case 2:
                    return LeadStatusSchema.Status.Converted;

                case 3:
                    return LeadStatusSchema.Status.Archived;
            }
        }

        public string Status2DisplayValue(Status s)
        {
            // Labels are read only while the context's label cache is not filled, so later calls
            // skip the read.
            if (context.CustomizationLabel.Cached == false)
            {
                context.CustomizationLabel.PreRead(context);
            }

            switch (s)
            {
                // Empty and any value outside the enum fall through to the Unqualified label.
                default:
                case Status.Unqualified:
                    return context.CustomizationLabel.Get(@"Unqualified", @"LeadStatusUnQualified");

                case Status.Active:
                    // Active is the only state returned as fixed text, without a customization
                    // label lookup.
                    return @"Active";

                case Status.Converted:
                    return context.CustomizationLabel.Get(@"Converted", @"LeadStatusConverted");

                case Status.Archived:
                    return context.CustomizationLabel.Get(@"Archived", @"LeadStatusArchived");
            }
        }

        /// <summary>
        /// Shows only the "RW" property, the status text set when the status is read, and an empty
        /// string when the status is null or has no such text.
        /// </summary>
        public string GetDisplayValue(LeadStatus o)
        {
            if (o == null)
            {
                return @"";
            }

            if (o.HasPropertyValue(@"RW"))
            {
                return o.Property<IStringValue>(@"RW").Value;
            }

            return @"";
        }

        #endregion
    }
}
