/*
 * Holds one field mapping record, whose properties are created on demand from FieldMappingSchema,
 * with its key in the "Lcode" property. CopyTo copies the schema and then each in-scope property,
 * skipping empty properties that are not nullable. The nested MapEnumField is the list type behind
 * the schema's "CustomizationLinks" property. Each MapObject in that list holds the map entry's
 * properties under a MapSchema, including the two schema references RowID and CLCode.
 */
using Valraria.Data;
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    public class FieldMappingObject : MxObject, IFieldMappingObject
    {
        public FieldMappingSchema Schema { get; protected set; }

        public FieldMappingKey Key
        {
            get { return Property<FieldMappingKey>(@"Lcode"); }
        }

        public override string DisplayValue
        {
            get
            {
                return null;
            }
        }

        public FieldMappingObject(FieldMappingSchema sch)
        {
            Schema = sch;
        }

        public override MxKey GetKey()
        {
            return Key;
        }

        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            // When no field schema is passed, it is looked up by short code and returned through
            // the ref argument.
            if (fsch == null)
            {
                fsch = Schema[scode];
            }

            // The looked-up field schema is used without a null check, so the short code must be
            // one the schema defines.
            return fsch.CreateObject<IValue>();
        }

        public void ResetKey(FieldMappingKey key)
        {
            // A non-null key is copied into the existing Lcode property, and a null key clears
            // that property.
            if (key != null)
            {
                key.CopyTo(Property<FieldMappingKey>(@"Lcode"));
            }
            else
            {
                Property<FieldMappingKey>(@"Lcode").Clear();
            }
        }

        public override void CopyTo(IObject _to, IScope scope)
        {
            FieldMappingObject to = _to as FieldMappingObject;
            // A target that is not a FieldMappingObject throws before anything is copied, and a
            // valid target takes over this object's schema.
            if (to != null)
            {
                to.Schema = Schema;
            }
            else
            {
                throw new MxInvalidCastException(_to, Schema.ValrariaType);
            }

            if (scope == null)
            {
                // With no scope given, the object's own property scope decides which properties
                // are copied.
                scope = this;
            }

            foreach (string pcode in scope.GetScope())
            {
                // An empty property is still copied when its schema is nullable, which also clears
                // the target's value.
                if (!HasPropertyValue(pcode) && !Schema[pcode].Nullable)
                {
                    continue;
                }

                Property<IValue>(pcode).CopyTo(to.Property<IValue>(pcode));
            }
        }

        public override bool Equals(MxObject o)
        {
            if (o == null)
            {
                return false;
            }

            if (typeof(FieldMappingObject).IsAssignableFrom(o.GetType()) == false)
            {
                return false;
            }

            return base.Equals(o);
        }

        public override string ToString()
        {
            string str;

            // The result is a fragment that starts with a comma. Name is tried first and Source
            // second, so a record with no Name but with Source "Col" gives ", Source: Col", and an
            // object with no value gives an empty string.
            if (HasValue == false)
            {
                str = @"";
            }
            else if (HasPropertyValue(@"Name"))
            {
                str = @", Name: " + this[@"Name"].ToString();
            }
            else if (HasPropertyValue(@"Source"))
            {
                str = @", Source: " + this[@"Source"].ToString();
            }
            else
            {
                str = @", no Name";
            }

            return str;
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            // The code is made relative to this schema's code ID, and then its short code is taken
            // out by ParseScode.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        /// <summary>
        /// List of map entries that only stores its schema; the list behaviour comes from
        /// MxListEnum.
        /// </summary>
        public class MapEnumField : MxListEnum<IFieldMappingMapObject>
        {
            #region properties

            public FieldMappingSchema.MapEnumSchema Schema { get; protected set; }

            #endregion

            #region constructor

            public MapEnumField(FieldMappingSchema.MapEnumSchema sch)
            {
                Schema = sch;
            }

            #endregion
        }

        /// <summary>
        /// One map entry, whose properties are created from the MapSchema it is given, which is the
        /// list schema's Item schema when MapEnumSchema creates it.
        /// </summary>
        public class MapObject : MxMultiValue, IFieldMappingMapObject
        {
            #region properties

            public FieldMappingSchema.MapSchema Schema { get; protected set; }

            /// <summary>The source and target schema references, the two the MapSchema registers in order.</summary>
            public ISchemaObject from => Property<ISchemaObject>(@"RowID");
            public ISchemaObject to => Property<ISchemaObject>(@"CLCode");

            public override string DisplayValue
            {
                get
                {
                    return null;
                }
            }

            #endregion

            #region constructor

            public MapObject(FieldMappingSchema.MapSchema sch)
            {
                Schema = sch;
            }

            #endregion

            #region methods

            protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
            {
                // As in the outer object, the field schema is looked up when none is passed, and
                // it must exist for the short code.
                if (fsch == null)
                {
                    fsch = Schema[scode];
                }

                return fsch.CreateObject<IValue>();
            }

            public override string ToString()
            {
                string str;

                // The result has the same form as the record's: a leading comma and the Name, or
                // an empty string when there is no value.
                if (HasValue == false)
                {
                    str = @"";
                }
                else if (HasPropertyValue(@"Name"))
                {
                    str = @", Name: " + this[@"Name"].ToString();
                }
                else
                {
                    str = @", no Name";
                }

                return str;
            }

            protected override string ResolvePropertyCode(ref string fcode)
            {
                // Codes are resolved relative to the map schema's own code ID, not the record's.
                fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
                return FieldCode.ParseScode(ref fcode);
            }

            #endregion
        }
    }
}
