/*
 * Describes a multi-valued phone or fax field. The constructor maps the field code to a phone slot
 * from 1 to 4, or 0 when the code is not recognized, and that slot number is put into the resource
 * ids, names and label filter of the sub-properties. AddProperty registers six sub-properties
 * through the inherited Add. When labels are asked for, it first loads label metadata for the slot
 * from an AbEntry into three fields, which GetMandatoryRule later reads. Validate accepts only
 * PhoneField values and then checks each property, and CreateObject builds PhoneField instances
 * bound to this schema.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Valraria;
using Valraria.Data;
using Valraria.Model.ValueTypes;
using Valraria.Model.Query;
using Valraria.Model.Access;
using Access = Valraria.Model.Security;

namespace Valraria.Model
{   
    /// <remarks>
    ///   Define multi valued Fax/Phone field schema, effectively, consisting of:
    ///   - Description/Label field
    ///   - Number field or
    ///   - Extension field
    /// </remarks>
    public class PhoneSchema : MxMultiValueSchema
    {
        /// <summary>
        /// Both constructors assign this to Version.
        /// </summary>
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 1);

        //
        // Private members
        //
        private EntityType schemaEntityType;
        /// <summary>
        /// The phone slot, counted from 1, or 0 when the constructor did not recognize the code.
        /// Zero turns off label loading in AddProperty.
        /// </summary>
        protected int phoneNo;
        /// <summary>
        /// Set only by AddProperty when labels are requested. While they are null, GetMandatoryRule
        /// returns null for the description, number and extension codes.
        /// </summary>
        protected MxString description, number, extension;

        //
        // Public properties, inherited and/or overridden.
        //
        public override string ValrariaType { get { return StringTableLoader.GetString(8961); } }
        public EntityType EntityType { get { return schemaEntityType; } protected set { schemaEntityType = value; } }
        /// <summary>
        /// Turns the 1-based slot into the index the second constructor takes. For example, slot 3
        /// gives 2, and an unknown code (slot 0) gives -1.
        /// </summary>
        public int Index { get { return phoneNo - 1; } } // For mixed phone columns XML like: P29_NUMBER, P31_NUMBER, P1_NUMBER

        //
        // Constructors & destructors
        //
        public PhoneSchema(IAccessContext ctx, FieldCode code) : base(ctx, StringTableLoader.GetString(28560), code)
        {
            HasOption = true;
            EntityType = EntityType.Unknown; // For LG/GI

            // Two different codes both map to slot 1. Any unmatched code gets 0, which is still
            // formatted into the resource ids and names in AddProperty.
            if(FieldCode.Equals(code.ID, StringTableLoader.GetString(8980)) || FieldCode.Equals(code.ID, StringTableLoader.GetString(8978)))
                phoneNo = 1;
            else if(FieldCode.Equals(code.ID, StringTableLoader.GetString(8985)))
                phoneNo = 2;
            else if(FieldCode.Equals(code.ID, StringTableLoader.GetString(8992)))
                phoneNo = 3;
            else
            if(FieldCode.Equals(code.ID, StringTableLoader.GetString(9007)))
                phoneNo = 4;
            else
                phoneNo = 0; // for new phone fields create controls

            Version = Version_Current;
            // Only this constructor sets the query operators. The indexed constructor leaves
            // Queryable as the base class set it.
            Queryable = GetDefaultOperators();
        }

        public PhoneSchema(IAccessContext ctx, FieldCode code, EntityType et, int index) : base(ctx, StringTableLoader.GetString(28560), code)
        {
            HasOption = true;
            EntityType = et;

            // Stores the 0-based index as a 1-based slot, so Index gives back the same index.
            this.phoneNo = index + 1;
            Version = Version_Current;
        }

        //
        // Validation
        //
        public override bool Validate(IValue v, ref string msg)
        {
            // Rejects null and non-PhoneField values without setting msg. Otherwise each property
            // is checked by DoValidate.
            if(v == null)
                return false;

            if(!typeof(PhoneField).IsAssignableFrom(v.GetType()))
                return false;

            return base.DoValidate(v as MxMultiValue, ref msg);
        }

        //
        // Declare all properties for Phone  single value
        //
        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            // Labels load at most once, guarded by description being null. If the slot's
            // description from AbEntry is itself null, the lookup is repeated on the next call
            // that asks for labels.
            if (includeLabels && phoneNo > 0)
            {
                if (this.description == null)
                {
                    AbEntry e= new AbEntry();
                    // Label metadata is read for the current address book and user, so the
                    // mandatory flags can differ from user to user.
                    e.SetFieldLabels(AContext.AddressBookKey, AContext.CurrentUserId);

                    switch (phoneNo)
                    {
                        case 1:
                            this.description = e.Phone1Description;
                            this.number = e.Phone1;
                            this.extension = e.Phone1Extension;
                            break;
                        case 2:
                            this.description = e.Phone2Description;
                            this.number = e.Phone2;
                            this.extension = e.Phone2Extension;
                            break;
                        case 3:
                            this.description = e.Phone3Description;
                            this.number = e.Phone3;
                            this.extension = e.Phone3Extension;
                            break;
                        case 4:
                            this.description = e.Phone4Description;
                            this.number = e.Phone4;
                            this.extension = e.Phone4Extension;
                            break;
                    }
                }
            }
            // Each call passes propertyName through, so a named request creates only the matching
            // sub-property and a null name creates all six. Entries that already exist are kept,
            // as DoAdd does.
            Add(new FieldCode(Code, StringTableLoader.GetString(17697)), (c) => new BooleanSchema(AContext, c) { Name = StringTableLoader.GetString(17697), Assignable = false }, propertyName);
            // Resource id and name are both formatted with phoneNo, so each slot gets its own
            // pair. This and the next two strings are limited to 21 characters.
            Add(new FieldCode(Code, StringTableLoader.GetString(18395)), (c) => new StringSchema(AContext, c)
            {
                ResourceId = string.Format(StringTableLoader.GetString(8918), phoneNo),
                Name = string.Format(StringTableLoader.GetString(8950), phoneNo),
                HasOption = true,
                MaxLength = 21
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(28560)), (c) => new StringSchema(AContext, c)
            {
                ResourceId = string.Format(StringTableLoader.GetString(8844), phoneNo),
                Name = string.Format(StringTableLoader.GetString(8857), phoneNo),
                MaxLength = 21
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(9014)), (c) => new StringSchema(AContext, c)
            {
                ResourceId = string.Format(StringTableLoader.GetString(8867), phoneNo),
                Name = string.Format(StringTableLoader.GetString(8769), phoneNo),
                MaxLength = 21
            }, propertyName);
            // Not assignable, so DoValidate skips it. The empty Queryable array offers no query
            // operators for it.
            Add(new FieldCode(Code, StringTableLoader.GetString(16462)), (c) => new StringSchema(AContext, c)
            {
                Name = StringTableLoader.GetString(16412),
                Assignable = false,
                Queryable = new string[] {}
            }, propertyName);
            // An internal metadata entry that cannot be null or assigned. Its null ResourceId
            // keeps it independent of the value's language (see the inline note).
            Add(new FieldCode(Code, StringTableLoader.GetString(16467)), (c) => new MetadataSchema(AContext, c)
            {
                Name = StringTableLoader.GetString(16467),
                ResourceId = null, // Don't depend on v.language for internal fields
                Nullable = false,
                Assignable = false,
                Internal = true
            }, propertyName);
        }

        public string GetDisplayValue(IPhoneField o)
        {
            // Null only for a null field. An empty string means the field has no value for the
            // display property.
            if (o == null) return null;

            if (o.HasPropertyValue (StringTableLoader.GetString(16875)))
                return o.Property<IStringValue> (StringTableLoader.GetString(16875)).Value;
            else
                return "";
        }
        //
        // Multi valued type handling
        //
        public override void AddLabelFilter(LogicalClause or, CustomizationStringSchema fsch)
        {
            // Builds a string value from the customization schema's subfield, formatted with this
            // slot's number. It is added as one more clause to the caller's OR clause, so it
            // matches labels for this phone slot alongside the caller's other clauses.
            StringValue name = fsch[StringTableLoader.GetString(17624)].CreateObject<StringValue>();
            name.Value = string.Format (StringTableLoader.GetString(9016), phoneNo);
            or.Clauses.Add(new StringClause(StringTableLoader.GetString(17649), fsch[StringTableLoader.GetString(17624)] as StringSchema, name));
        }
        //
        // Query operators
        //
        public override string[] GetDefaultOperators()
        {
            // Six operators. The first constructor assigns them to Queryable.
            return new string[] { StringTableLoader.GetString(18245),
                                  StringTableLoader.GetString(18241),
                                  StringTableLoader.GetString(18253),
                                  StringTableLoader.GetString(18249),
                                  StringTableLoader.GetString(17649),
                                  StringTableLoader.GetString(11552)
                                };
        }

        public override T CreateObject<T>()
        {
            // Returns a PhoneField when T is PhoneField or one of its base types or interfaces,
            // and null for any other T.
            if (typeof(T).IsAssignableFrom(typeof(PhoneField)))
                return new PhoneField(this) as T;
            return null;
        }

        public override string GetMandatoryRule(FieldCode code)
        {
            // The first known code always gets null. The description, number and extension codes
            // get an empty rule only when their loaded label metadata is marked mandatory. Any
            // other code goes to the base, which returns null. An exception anywhere in here also
            // results in null.
            string rule = null;
            try
            {
                string id = code.ID;
                if (id != StringTableLoader.GetString(17697))
                {
                    if (id == StringTableLoader.GetString(18395))
                    {
                        if (description != null && description.Mandatory)
                            rule = ""; // just make it not null
                    }
                    else if (id == StringTableLoader.GetString(28560))
                    {
                        if (number != null && number.Mandatory)
                            rule = ""; // just make it not null
                    }
                    else if (id == StringTableLoader.GetString(9014))
                    {
                        if (extension != null && extension.Mandatory)
                            rule = ""; // just make it not null
                    }
                    else
                        rule = base.GetMandatoryRule(code);
                }
            }
            catch { }
            return rule;
        }
    }
}
