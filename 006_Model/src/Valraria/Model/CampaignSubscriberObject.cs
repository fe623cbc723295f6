using System;
using System.Collections.Generic;
using System.Text;

namespace Valraria.Model
{
    /// <summary>
    /// The object that represents a campaign subscriber in Valraria.
    /// </summary>
    public class CampaignSubscriberObject : MxObject, ICampaignSubscriberObject
    {
        /// <summary>
        /// Property to store the scheme of the object.
        /// </summary>
        private CampaignSubscriberSchema schema;

        /// <summary>
        /// Gets or sets the schema.
        /// </summary>
        /// <value>
        /// The schema.
        /// </value>
        public CampaignSubscriberSchema Schema
        {
            get { return schema; }
            protected set { schema = value; }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public AbEntryKey Key { get { return Property<AbEntryKey>(StringTableLoader.GetString(16533)); } }

        /// <summary>
        /// Gets the parent campaign key.
        /// </summary>
        public CampaignKey ParentKey { get { return Property<CampaignKey>(StringTableLoader.GetString(16529)); } }

        /// <summary>
        /// Gets the display value.
        /// </summary>
        public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

        /// <summary>
        /// Initializes a new instance of the <see cref="CampaignSubscriberObject"/> class.
        /// </summary>
        /// <param name="sch">The schema.</param>
        public CampaignSubscriberObject(CampaignSubscriberSchema sch)
        {
            // The schema must be set before any property is read, since CreateProperty,
            // ResolvePropertyCode and DisplayValue all dereference it.
            Schema = sch;
        }

        /// <summary>
        /// Gets the object key.
        /// </summary>
        /// <returns>The object key.</returns>
        public override MxKey GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Copies this object and all its relevant contents to a given position.
        /// </summary>
        /// <param name="_to">A target object that implements a standard destination for a copy.</param>
        /// <param name="scope">Describes the depth of the copy, i.e. whether only the properties of the current object or also the properties of its properties etc. should be copied.</param>
        public override void CopyTo(IObject _to, IScope scope)
        {
            // Copying only works between subscriber objects; any other target raises an error
            // naming this type instead of copying part of the data.
            CampaignSubscriberObject to = _to as CampaignSubscriberObject;
            if (to == null)
                throw new MxInvalidCastException(_to, Schema.ValrariaType);
            // The target takes on this schema first, so the property lookups below resolve against
            // the same field set on both sides.
            to.Schema = Schema;

            // With no scope given, the object's own scope decides which property codes are copied.
            IScope s = scope == null ? this : scope; // If no scope is given use this object instead.
            foreach (var code in s.GetScope())
            {
                // Unset properties are skipped unless the field is nullable, so a nullable empty
                // value is still copied and clears the target, while a non-nullable unset value
                // leaves the target's own value in place.
                if (HasPropertyValue(code) || Schema[code].Nullable)
                    Property<IValue>(code).CopyTo(to.Property<IValue>(code));
            }
        }

        /// <summary>
        /// Checks whether the object and the parameter are logically equal.
        /// </summary>
        /// <param name="o">The object to be compared to.</param>
        /// <returns>True if the objects are equal and false otherwise.</returns>
        public override bool Equals(MxObject o)
        {
            // Subclasses of CampaignSubscriberObject also count as comparable; the comparison
            // itself is the base multi-value comparison of properties.
            return (o == null) ? false : (!typeof(CampaignSubscriberObject).IsAssignableFrom(o.GetType()) ? false : base.Equals((MxMultiValue)o));
        }

        /// <summary>
        /// Gets the selected property.
        /// </summary>
        /// <param name="scode">The property Code.</param>
        /// <param name="fsch">The schema of the property.</param>
        /// <returns>The property value.
        /// For MXO's, the key-object will be returned, not the referenced object</returns>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            // A schema passed in by the caller takes priority; the lookup by code only fills it in
            // when none is given, and the resolved schema is handed back through the ref
            // parameter.
            if (fsch == null)
                fsch = Schema[scode];
            // Unknown codes give null instead of throwing, so callers must handle a missing
            // property.
            return (fsch == null) ? null : fsch.CreateObject<IValue>();
        }

        /// <summary>
        /// Resolves the property Code.
        /// </summary>
        /// <param name="fcode">The property Code (that may include . and _ notation).</param>
        /// <returns>The resolved property Code without relative marks or underscores.</returns>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            // Relative notation is resolved against this object's schema code before the
            // underscore form is parsed; running the steps in the other order would parse an
            // unresolved code.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID); 
            return FieldCode.ParseScode(ref fcode);
        }
    }
}
