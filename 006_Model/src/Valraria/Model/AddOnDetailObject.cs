using Valraria.Data;
using System;

namespace Valraria.Model
{
    public class AddOnDetailObject : MxObject, IAddOnDetailObject
    {
        /// 
        /// The addon schema
        /// 
        public AddOnDetailSchema Schema { get; protected set; }

        ///
        /// The name of this addon
        /// 
        public override string DisplayValue => Schema.GetDisplayValue(this);


        /// 
        /// Constructor
        ///        
        public AddOnDetailObject(AddOnDetailSchema sch)
        {
            Schema = sch;
        }

        /// <summary>An add-on detail has no key field in its schema, so it has no key.</summary>
        public override MxKey GetKey()
        {
            return null;
        }

        /// 
        /// Copy Object to another and take into account the AddOnDetailObject members
        /// 
        /// 
        public override void CopyTo(IObject o, IScope scope = null)
        {
            var addOn = o as AddOnDetailObject;
            if (addOn == null)
                throw new MxInvalidCastException(o, this.Schema.ValrariaType);

            // The schema is shared by reference so that the target resolves the same field codes.
            addOn.Schema = this.Schema;
            // Unset fields are copied only when nullable, so unset non-nullable target values
            // survive the copy.
            foreach (string code in (scope ?? this).GetScope())
                if (HasPropertyValue(code) || Schema[code].Nullable)
                    this.Property<IValue>(code).CopyTo(addOn.Property<IValue>(code));
        }

        /// 
        /// Equals
        /// 
        /// 
        /// 
        public override bool Equals(MxObject o)
        {
            if (o != null && typeof(AddOnDetailObject).IsAssignableFrom(o.GetType()))
                return base.Equals((MxMultiValue)o);

            return false;
        }

        /// 
        /// Create Property Value from the specified field code
        /// 
        /// the normalized field code
        /// /
        /// 
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];

            // An unknown code leaves fsch null, and this call then throws; unlike
            // CurrencyExchangeObject, nothing is guarded here.
            return fsch.CreateObject<IValue>();
        }

        /// 
        /// default string representation
        /// 
        /// 
        public override string ToString()
        {
            // The description "D" identifies the add-on best; otherwise the first property that
            // has a value is shown.
            if (HasPropertyValue("D"))
                return "{ D = " + this["D"].ToString() + "}";

            if (HasValue)
            {
                foreach (string c in Properties.Keys)
                    if (Properties[c].HasValue)
                        return "{ " + c + " = " + this[c].ToString() + "}";
            }
            return "{ undefined }";
        }

        /// 
        /// Resolve Property code
        /// 
        /// 
        /// 
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode, null);
        }
    }
}
