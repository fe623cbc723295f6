/*
 * Models a metadata record as a property bag keyed by field codes, with a MetadataSchema that
 * creates and resolves its properties. Its key and display text come from fixed properties, and it
 * reports that it has no metadata of its own. CopyTo passes the schema and then each scoped
 * property to another MetadataObject. ResolvePropertyCode turns a relative code into a property
 * code against the schema's ID before the property is looked up.
 */
using System;
using System.Linq;

namespace Valraria.Model
{
    public class MetadataObject : MxObject, IMetadataObject
    {
        private MetadataSchema schema_;
        public MetadataSchema Schema { get { return this.schema_; } protected set { this.schema_ = value; } }

        public FieldCodeKey Key
        {
            get { return this.Property<FieldCodeKey>("F7068"); }
        }

        public override string DisplayValue
        {
            get { return this.Property<IStringValue>("F16875").Value; }
        }

        // Metadata is not metadata
        public override bool HasMetadata => false;

        // Metadata is not metadata
        public override IMetadataObject Metadata => null;

        public MetadataObject(MetadataSchema sch)
        {
            this.Schema = sch;
        }

        public override MxKey GetKey()
        {
            return this.Key;
        }
        /// <summary>
        /// A null key clears the stored key property instead of copying, so the object is left with
        /// an empty key.
        /// </summary>
        public void ResetKey(FieldCodeKey key)
        {
            if (key != null)
                key.CopyTo(this.Property<FieldCodeKey>("F7068"));
            else
                this.Property<MxKey>("F7068").Clear();
        }

        public override void CopyTo(IObject _to, IScope scope)
        {
            // Any target that is not a MetadataObject raises a cast error that carries this
            // schema's type.
            if (!(_to is MetadataObject dest))
                throw new MxInvalidCastException(_to, this.Schema.ValrariaType);
            dest.Schema = this.Schema;

            // Copy all scope properties
            foreach (var scode in (scope ?? this).GetScope())
            {
                // A property without a value is skipped unless its schema field is nullable, so an
                // empty nullable property is still copied onto the target.
                if (!this.HasPropertyValue(scode) &&
                    !this.Schema[scode].Nullable)
                    continue;
                this.Property2(scode).CopyTo(dest.Property2(scode));
            }
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        public override bool Equals(MxObject o)
        {
            return o == null ? false :
                typeof(MetadataObject).IsAssignableFrom(o.GetType()) ? base.Equals(o as MxMultiValue) :
                false;
        }

        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            // A schema passed in by the caller is kept; otherwise it is looked up by code and
            // written back through the ref parameter.
            if (fsch == null)
                fsch = this.Schema[scode];
            return fsch.CreateObject<IValue>();
        }

        public override string ToString()
        {
            // Prefers F16879, then F53977, then the first property that has a value; an object
            // with no value gives an empty string.
            return HasPropertyValue("F16879") ? "DisplayName:" + this["F16879"].ToString() + "; " :
                HasPropertyValue("F53977") ? "Name:" + this["F53977"].ToString() + "; " :
                HasValue ? this.Properties.Keys.Select(key => Properties[key].HasValue ? "MemberName=" + key + ":" + this[key].ToString() + "; " : "")
                .FirstOrDefault(str => String.IsNullOrEmpty(str) == false) ?? "" : "";
        }
    }
}
