/*
 * Schema for a single string enumeration item: CreateObject returns a new StringItem bound to this
 * schema, or null when T cannot hold one, and it stores a MaxLength setting.
 */
using System;

namespace Valraria.Model
{
    public class StringItemSchema : MxFieldSchema
    {
        public override string ValrariaType {get{return MxObjectClassType.UDFStringType;}}

        // fields
        private Int32 _maxLength;

        public Int32 MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; }
        }

        // constructors
        public StringItemSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) { }

        public override T CreateObject<T>()
        {
            return new StringItem(this) as T;
        }
        public override bool Validate(IValue v, ref string msg)
        {
            // Validation rejects every value.
            return false;
        }
    }
}
