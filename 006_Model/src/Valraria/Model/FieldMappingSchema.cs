/*
 * Defines the shape of a field mapping record: its key, entity type, source and target names, a
 * list of customization link maps, and a "RW" text that cannot be assigned. AddProperty registers
 * each property under a field code with a factory that builds that property's schema. The nested
 * MapEnumSchema and MapSchema describe the list and its entries. On each schema, CreateObject
 * hands out the matching object from FieldMappingObject. Validate checks the runtime type first
 * and then hands off to DoValidate or to each entry's own schema.
 */
using Valraria.Data;
using System;
using System.Linq;

namespace Valraria.Model
{
    public class FieldMappingSchema : MxObjectSchema
    {
        #region properties

        public override string ValrariaType
        {
            get { return @"Valraria.Schema.FieldMap"; }
        }

        #endregion

        #region constructor

        public FieldMappingSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            // The schema version is 0.1, and the record is marked as an entry that is not
            // internal.
            Version = new VersionInfo(0, 1);
            Internal = false;
            Entry = true;
        }

        #endregion

        #region methods

        public override T CreateObject<T>()
        {
            // Only FieldMappingObject can be created here; any other requested type yields the
            // default value.
            if (typeof(T).IsAssignableFrom(typeof(FieldMappingObject)))
            {
                return new FieldMappingObject(this) as T;
            }

            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            MxFieldSchema fsch;

            // The key schema's factory wraps each KeySchema in a FieldMappingKey, so key values
            // for Lcode are built as that type, and the key is sortable.
            fsch = Add(new FieldCode(Code, @"Lcode"), nextCode =>
            {
                return new MxInt32KeySchema(@"Key", AContext, nextCode, key => new FieldMappingKey(key))
                {
                    Sortable = true,
                };
            }, 
            propertyName);

            fsch = Add(new FieldCode(Code, @"EntityType"), nextCode =>
            {
                return new EntityTypeSchema(AContext, nextCode);
            },
            propertyName);

            fsch = Add(new FieldCode(Code, @"Source"), nextCode =>
            {
                return new StringSchema(AContext, nextCode, @"Source");
            },
            propertyName);

            fsch = Add(new FieldCode(Code, @"Target"), nextCode =>
            {
                return new StringSchema(AContext, nextCode, @"Target");
            },
            propertyName);

            // The customization links are a list described by the nested MapEnumSchema, with
            // MapSchema entries.
            fsch = Add(new FieldCode(Code, @"CustomizationLinks"), nextCode =>
            {
                return new MapEnumSchema(AContext, nextCode);
            },
            propertyName);

            // "RW" is a string property that cannot be assigned and is given an empty Queryable
            // list.
            fsch = Add(new FieldCode(Code, @"RW"), nextCode =>
            {
                var schema = new StringSchema(AContext, nextCode);

                schema.Assignable = false;
                schema.Queryable = new string[0];

                return schema;
            },
            propertyName);
        }

        /// <summary>
        /// Maps any entity type code to one of two values: CustomizationLink stays as it is, and
        /// every other value, including ones outside the enum, becomes Base. For example, the Lead
        /// code maps to the Base code.
        /// </summary>
        public static int EntityType2EntityType(int entityType)
        {
            if ((Model.EntityType)entityType == Model.EntityType.CustomizationLink)
            {
                return (int)Model.EntityType.CustomizationLink;
            }

            return (int)Model.EntityType.Base;
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
            {
                return false;
            }

            // Only a FieldMappingObject or a subclass gets past this check; null or any other type
            // fails before DoValidate runs.
            if (typeof(FieldMappingObject).IsAssignableFrom(v.GetType()) == false)
            {
                return false;
            }

            return DoValidate(v as MxMultiValue, ref msg);
        }

        /// <summary>
        /// List schema for the customization link maps, allowing several selections and having no
        /// options.
        /// </summary>
        public class MapEnumSchema : MxItemEnumSchema<MapSchema>
        {
            #region properties

            public override string ValrariaType
            {
                get { return @"Valraria.EnumSchema.MapEnum"; }
            }

            #endregion

            #region constructor

            public MapEnumSchema(IAccessContext ctx, FieldCode code, string name = null)
                : base(ctx, code, name, new MapSchema(ctx, new FieldCode(code, @"Item")))
            {
                SingleSelect = false;
                HasOption = false;
            }

            #endregion

            #region methods

            public override T CreateObject<T>()
            {
                // The list field is checked before the entry type, so a requested type that can
                // hold both gets the list.
                if (typeof(T).IsAssignableFrom(typeof(FieldMappingObject.MapEnumField)))
                {
                    return new FieldMappingObject.MapEnumField(this) as T;
                }

                if (typeof(T).IsAssignableFrom(typeof(FieldMappingObject.MapObject)))
                {
                    // Entries created here are bound to the shared Item schema.
                    return new FieldMappingObject.MapObject(Item) as T;
                }

                return default(T);
            }

            public override bool Validate(IValue v, ref string msg)
            {
                if (v == null)
                {
                    return false;
                }

                if (typeof(FieldMappingObject.MapEnumField).IsAssignableFrom(v.GetType()) == false)
                {
                    return false;
                }

                // Every entry is checked against its own schema, the first failure ends the check,
                // and an empty list passes.
                foreach (FieldMappingObject.MapObject map in (FieldMappingObject.MapEnumField)v)
                {
                    if (map.Schema.Validate(map, ref msg) == false)
                    {
                        return false;
                    }
                }

                return true;
            }

            #endregion
        }

        /// <summary>
        /// Schema of a single map entry. It is internal, and its default property is "RowID".
        /// </summary>
        public class MapSchema : MxMultiValueSchema
        {
            #region properties

            public override string ValrariaType
            {
                get { return @"Valraria.Schema.ListItemMap"; }
            }

            #endregion

            #region constructor

            public MapSchema(IAccessContext ctx, FieldCode code)
                : base(ctx, code)
            {
                DefaultProperty = @"RowID";
                Version = new VersionInfo(0, 1, true);
                Internal = true;
            }

            #endregion

            #region methods

            public override T CreateObject<T>()
            {
                // Only MapObject can be created from this schema; any other type yields the
                // default value.
                if (typeof(T).IsAssignableFrom(typeof(FieldMappingObject.MapObject)))
                {
                    return new FieldMappingObject.MapObject(this) as T;
                }

                return default(T);
            }

            protected override void AddProperty(string propertyName, bool includeLabels)
            {
                MxFieldSchema fsch;

                // RowID and CLCode are both assignable schema references and are registered in
                // this order.
                fsch = Add(new FieldCode(Code, @"RowID"), nextCode =>
                {
                    return new SchemaSchema(AContext, nextCode)
                    {
                        Assignable = true,
                    };
                },
                propertyName);

                fsch = Add(new FieldCode(Code, @"CLCode"), nextCode =>
                {
                    return new SchemaSchema(AContext, nextCode)
                    {
                        Assignable = true,
                    };
                },
                propertyName);

                // The column name is a string whose Queryable list is empty.
                fsch = Add(new FieldCode(Code, @"ColumnName"), nextCode =>
                {
                    var schema = new StringSchema(AContext, nextCode, @"ColumnName");

                    schema.Queryable = new string[0];

                    return schema;
                },
                propertyName);

                // This is the entry's own "RW" string, which cannot be assigned and has an empty
                // Queryable list.
                fsch = Add(new FieldCode(Code, @"RW"), nextCode =>
                {
                    var schema = new StringSchema(AContext, nextCode);

                    schema.Assignable = false;
                    schema.Queryable = new string[0];

                    return schema;
                },
                propertyName);
            }

            public override bool Validate(IValue v, ref string msg)
            {
                if (v == null)
                {
                    return false;
                }

                // The type check is against the IFieldMappingMapObject interface, not the concrete
                // MapObject class.
                if (typeof(IFieldMappingMapObject).IsAssignableFrom(v.GetType()) == false)
                {
                    return false;
                }

                return DoValidate(v as MxMultiValue, ref msg);
            }

            #endregion
        }

        #endregion
    }
}
