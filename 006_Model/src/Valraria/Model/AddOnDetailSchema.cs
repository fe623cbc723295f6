using Valraria.Data;
using System;

namespace Valraria.Model
{
    public class AddOnDetailSchema : MxObjectSchema
    {
        /// 
        /// MX Object and the code for this type
        /// 
        public override string ValrariaType { get { return "AddOnDetail"; } }

        /// 
        /// return the display value of the specified AddOnDetailObject
        /// 
        public string GetDisplayValue(IAddOnDetailObject o)
        {
            // A null object has no display value, which is distinct from an object that merely
            // lacks a description.
            if (o == null)
                return null;

            // The description is read only when it has been set; otherwise the result is an empty
            // string rather than null.
            if (o.HasPropertyValue("D"))
                return ((IMultiValue)o).Property<IStringValue>("D").Value;

            return "";
        }

        /// 
        /// Constructor
        /// 
        public AddOnDetailSchema(IAccessContext ctx, FieldCode code) 
            : base(ctx, code) {
            // New schema instances always start at the current version, so stored objects are
            // compared against Version_Current.
            Version = Version_Current;

            // Mark schema as entry 
            Entry = true;
        }

        /// 
        /// Create an AddOnDetailObject for this MxObjectSchema 
        /// 
        /// the type of add-on
        /// 
        public override T CreateObject<T>()
        {
            // Only requests for AddOnDetailObject or one of its base types or interfaces produce
            // an object; any other T yields default(T), which is null for reference types.
            if (typeof(T).IsAssignableFrom(typeof(AddOnDetailObject)))
                return new AddOnDetailObject(this) as T;
            
            return default(T);
        }

        /// 
        /// Populate the property list with fields
        /// 
        /// name of the property to be added
        /// flag to include the mxFeild of description label
        protected override void AddProperty(string propertyName, bool includeLabels)
        {           
            // Field codes are relative to this schema's Code, so "D" is stored as a child of the
            // add-on detail code. Descriptions are capped at 255 characters.
            Add(new FieldCode(Code, "D"), c => new StringSchema(AContext, c) { ResourceId = "OP_ADDONDET_DESC", Name = "D", MaxLength = 255 },
                propertyName);
            
            Add(new FieldCode(Code, "L"), c => new BooleanSchema(AContext, c) { ResourceId = "OP_ADDONDET_LABEL", Name = "L" },
                propertyName);
            Add(new FieldCode(Code, "LD"), c => new StringSchema(AContext, c) { ResourceId = "OP_ADDONDET_LABELDESC", Name = "LD", MaxLength = 255 },
                propertyName);
            
            // This field can be neither queried nor assigned, because the empty Queryable list
            // allows no query operators.
            Add(new FieldCode(Code, "HD"), c => new StringSchema(AContext, c)
            {                
                Queryable = new string[] { },
                Assignable = false
            }, propertyName);
        }

        /// 
        /// Verifies that the specified value can validly hold an add-on object
        /// 
        /// the add-on object value
        /// the error message
        /// 
        public override bool Validate(IValue v, ref string msg)
        {
            // Values of any other type fail validation without running the field checks. A null
            // value also returns false and leaves msg unchanged.
            if (v != null && typeof(AddOnDetailObject).IsAssignableFrom(v.GetType()))
                return DoValidate(v as MxMultiValue, ref msg);

            return false;
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 5);

    }
}
