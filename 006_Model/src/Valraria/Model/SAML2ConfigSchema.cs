using System;

namespace Valraria.Model
{
    /// <summary>
    /// Defines the schema of the SAML2 configuration entity.
    /// </summary>
    /// <seealso cref="Valraria.Model.MxObjectSchema" />
    public class SAML2ConfigSchema : MxObjectSchema
    {
        /// <summary>The version of the <see cref="SAML2ConfigSchema">schema of the SAML2 configuration</see>.</summary>
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 1);

        /// <summary>
        /// gets the valraria type.
        /// </summary>
        public override string ValrariaType { get { return StringTableLoader.GetString(31446); } }

        /// <summary>
        /// Initializes a new instance of the <see cref="SAML2ConfigSchema"/> class.
        /// </summary>
        /// <param name="ctx">The access context.</param>
        /// <param name="code">The code.</param>
        public SAML2ConfigSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            // New configuration schemas always start at the current version, 0.1.
            Version = Version_Current;
            Entry = true;
        }

        /// <summary>
        /// Create a object according to schema.
        /// </summary>
        /// <typeparam name="T">The type of the desired object.</typeparam>
        /// <returns>An object whose type is assignable from the parameter.</returns>
        public override T CreateObject<T>()
        {
            return typeof(T).IsAssignableFrom(typeof(SAML2ConfigObject)) ? new SAML2ConfigObject(this) as T : default(T);
        }

        /// <summary>
        /// Adds the fields to the schema.
        /// </summary>
        /// <param name="propertyName">Identifier of the field.</param>
        /// <param name="includeLabels">If true, only selectable fields will be added.</param>
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The key field builds SAML2ConfigKey instances through the supplied factory, so key
            // encoding and parsing follow SAML2ConfigKey.Assign and TryParse.
            Add(new FieldCode(Code, StringTableLoader.GetString(16533)), v => new MxInt32KeySchema(StringTableLoader.GetString(31245), AContext, v, (KeySchema c) => { return new SAML2ConfigKey(c); }) { Name = StringTableLoader.GetString(18358) }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31450)), v => new StringSchema(AContext, v) { Name = StringTableLoader.GetString(31260), Queryable = new string[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18253) } }, propertyName);
            // This string is limited to 32 characters.
            Add(new FieldCode(Code, StringTableLoader.GetString(31470)), v => new StringSchema(AContext, v) { Name = StringTableLoader.GetString(31266), MaxLength = 32 }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31478)), v => new StringSchema(AContext, v) { Name = StringTableLoader.GetString(31275), Queryable = new string[] { }, Sortable = false, HasOption = false, Nullable = true }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31365)), v => new HyperlinkSchema(AContext, v) { Name = StringTableLoader.GetString(31291), Queryable = new string[] { }, Sortable = false, HasOption = false }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31374)), v => new HyperlinkSchema(AContext, v) { Name = StringTableLoader.GetString(31177), Queryable = new string[] { }, Sortable = false, HasOption = false, Nullable = true }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31376)), v => new StringSchema(AContext, v) { Name = StringTableLoader.GetString(31192), Queryable = new string[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18253) }, Sortable = false, HasOption = true }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31392)), v => new BooleanSchema(AContext, v) { Name = StringTableLoader.GetString(31210) }, propertyName);
            // Read-only and nullable, but still queryable with the two listed operators.
            Add(new FieldCode(Code, StringTableLoader.GetString(31413)), v => new StringSchema(AContext, v) { Name = StringTableLoader.GetString(31224), Queryable = new string[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18253) }, Assignable = false, Nullable = true }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(16566)), v => new IntegerSchema(AContext, v) { Queryable = new string[] { StringTableLoader.GetString(18245) }, Name = StringTableLoader.GetString(16566) }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31422)), v => new StringSchema(AContext, v) { Name = StringTableLoader.GetString(31115), Queryable = new string[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18253) } }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31303)), v => new StringSchema(AContext, v) { Name = StringTableLoader.GetString(31133), Queryable = new string[] { }, Sortable = false, HasOption = false, Nullable = true }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31324)), v => new StringSchema(AContext, v) { Queryable = new string[] { }, Name = StringTableLoader.GetString(31156), HasOption = true, Nullable = true }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31343)), v => new HyperlinkSchema(AContext, v) { Queryable = new string[] { }, Name = StringTableLoader.GetString(31041), Nullable = true }, propertyName);
            // Unlike the neighbouring hyperlink, this one is required and read-only.
            Add(new FieldCode(Code, StringTableLoader.GetString(31344)), v => new HyperlinkSchema(AContext, v) { Queryable = new string[] { }, Name = StringTableLoader.GetString(31063), Nullable = false, Assignable = false }, propertyName);
            // Attribute mappings are held as a multi-select list, with each item validated by
            // AttributeMapingSchema.
            Add(new FieldCode(Code, StringTableLoader.GetString(31355)), v => new AttributeMapingEnumSchema(AContext, v) { Name = StringTableLoader.GetString(31355), Nullable = false, HasOption = false }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(17609)), v => new DateTimeSchema(AContext.DateTimeContext, AContext, v) { Name = StringTableLoader.GetString(31079), Nullable = false }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(17606)), v => new UidSchema(AContext, v) { Name = StringTableLoader.GetString(31088), Nullable = false }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(17713)), v => new DateTimeSchema(AContext.DateTimeContext, AContext, v) { Name = StringTableLoader.GetString(30980), Nullable = false }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(17705)), v => new UidSchema(AContext, v) { Name = StringTableLoader.GetString(17705), Nullable = false }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(16462)), v => new StringSchema(AContext, v) { Name = StringTableLoader.GetString(16462), Assignable = false, Queryable = new string[] { } }, propertyName);
            // Internal metadata is required but cannot be assigned and has no resource id.
            Add(new FieldCode(Code, StringTableLoader.GetString(16467)), v => new MetadataSchema(AContext, v) { Name = StringTableLoader.GetString(16467), ResourceId = null, Nullable = false, Assignable = false, Internal = true }, propertyName);

        }

        #region ISchema                

        /// <summary>
        /// Checks whether the provided <see cref="v">value</see> fulfills the specified condition.
        /// </summary>
        /// <param name="v">The value to be checked.</param>
        /// <param name="msg">The message (on error).</param>
        /// <returns>True if the value fulfills the condition and false (with assigned message) otherwise.</returns>
        public override bool Validate(IValue v, ref string msg)
        {
            // Only SAML2ConfigObject values are validated; anything else fails without setting
            // msg.
            return !(v is SAML2ConfigObject) ? false : DoValidate(v as MxMultiValue, ref msg);
        }
        #endregion 

        /// <summary>
        /// Defines the schema of the algorithm.
        /// </summary>
        /// <seealso cref="StringEnum2Schema" />

        public class AlgorithmEnumSchema : StringEnum2Schema
        {
            /// <summary>
            /// Defines the schema of the value of an algorithm enum field.
            /// </summary>
            /// <seealso cref="Enum2List{StringEnum2Schema, string}" />
            public class AlgorithmEnum : Enum2List<StringEnum2Schema, System.String>
            {
                /// <summary>
                /// Initializes a new instance of the <see cref="AlgorithmEnum"/> class.
                /// </summary>
                /// <param name="schema">The schema.</param>
                public AlgorithmEnum(AlgorithmEnumSchema schema) : base(schema)
                { }
            }


            /// <summary>
            /// Initializes a new instance of the <see cref="AlgorithmEnumSchema"/> class.
            /// </summary>
            /// <param name="ctx">The access context.</param>
            /// <param name="code">The code.</param>
            public AlgorithmEnumSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) { HasOption = false; }

            /// <summary>
            /// Create a object according to schema.
            /// </summary>
            /// <typeparam name="T">The type of the desired object.</typeparam>
            /// <returns>An object whose type is assignable from the parameter.</returns>
            public override T CreateObject<T>()
            {
                // Returns null when T cannot hold an AlgorithmEnum.
                return typeof(T).IsAssignableFrom(typeof(AlgorithmEnum)) ? new AlgorithmEnum(this) as T : default(T);
            }
        }

        /// <summary>
        /// Defines the schema of the attribute mapping.
        /// </summary>
        /// <seealso cref="MxMultiValueSchema" />

        public class AttributeMapingSchema : MxMultiValueSchema
        {
            /// <summary>
            /// gets the valraria type.
            /// </summary>
            public override string ValrariaType { get { return StringTableLoader.GetString(30986); } }

            /// <summary>
            /// Initializes a new instance of the <see cref="AttributeMapingSchema"/> class.
            /// </summary>
            /// <param name="ctx">The access context.</param>
            /// <param name="code">The code.</param>
            public AttributeMapingSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
            {
                // Values assigned to a mapping without naming a property go to its key field.
                DefaultProperty = StringTableLoader.GetString(16533);
                // This nested schema carries its own version, 0.1, independent of the outer
                // configuration version.
                Version = new VersionInfo(0, 1, true);
                Internal = true;
            }

            /// <summary>
            /// Create a object according to schema.
            /// </summary>
            /// <typeparam name="T">The type of the desired object.</typeparam>
            /// <returns>An object whose type is assignable from the parameter.</returns>

            public override T CreateObject<T>()
            {
                return typeof(T).IsAssignableFrom(typeof(SAML2ConfigObject.AttributeMapingObject)) ? new SAML2ConfigObject.AttributeMapingObject(this) as T : default(T);
            }
            /// <summary>
            /// Adds the fields to the schema.
            /// </summary>
            /// <param name="propertyName">Identifier of the field.</param>
            /// <param name="includeLabels">If true, only selectable fields will be added.</param>
            protected override void AddProperty(string propertyName, bool includeLabels)
            {
                // Unlike the read-only field below, the key is explicitly assignable.
                Add(new FieldCode(Code, StringTableLoader.GetString(16533)), v => new StringSchema(AContext, v) { Assignable = true }, propertyName);
                Add(new FieldCode(Code, StringTableLoader.GetString(31014)), v => new StringSchema(AContext, v), propertyName);

                // Read-only and not queryable.
                Add(new FieldCode(Code, StringTableLoader.GetString(16462)), v => new StringSchema(AContext, v) { Assignable = false, Queryable = new string[] { } }, propertyName);
            }

            #region ISchema                
            /// <summary>
            /// Checks whether the provided <see cref="v">value</see> fulfills the specified condition.
            /// </summary>
            /// <param name="v">The value to be checked.</param>
            /// <param name="msg">The message (on error).</param>
            /// <returns>True if the value fulfills the condition and false (with assigned message) otherwise.</returns>
            public override bool Validate(IValue v, ref string msg)
            {
                return !(v is SAML2ConfigObject.AttributeMapingObject) ? false : DoValidate(v as MxMultiValue, ref msg);
            }
            #endregion
        }



        /// <summary>
        /// Defines the schema of the attribute mapping list type.
        /// </summary>
        /// <seealso cref="MxItemEnumSchema{AttributeMapingSchema}" />

        public class AttributeMapingEnumSchema : MxItemEnumSchema<AttributeMapingSchema>
        {
            /// <summary>
            /// gets the valraria type.
            /// </summary>
            public override string ValrariaType { get { return StringTableLoader.GetString(31020); } }

            /// <summary>
            /// Initializes a new instance of the <see cref="AttributeMapingEnumSchema"/> class.
            /// </summary>
            /// <param name="ctx">The access context.</param>
            /// <param name="code">The code.</param>
            /// <param name="name">The name of the schema field.</param>
            public AttributeMapingEnumSchema(IAccessContext ctx, FieldCode code, String name = null) :
                base(ctx, code, name, new AttributeMapingSchema(ctx, new FieldCode(code, StringTableLoader.GetString(30915))))
            {
                // More than one mapping may be selected at once.
                SingleSelect = false;
                HasOption = false;
            }

            /// <summary>
            /// Create a object according to schema.
            /// </summary>
            /// <typeparam name="T">The type of the desired object.</typeparam>
            /// <returns>An object whose type is assignable from the parameter.</returns>
            public override T CreateObject<T>()
            {
                // One schema creates two types: the list itself, or a single mapping built from
                // the item schema. The list is tried first, so a T that accepts both, such as
                // object, gets the list.
                return typeof(T).IsAssignableFrom(typeof(SAML2ConfigObject.AttributeMapingEnumField)) ? new SAML2ConfigObject.AttributeMapingEnumField(this) as T :
                    (typeof(T).IsAssignableFrom(typeof(SAML2ConfigObject.AttributeMapingObject)) ? new SAML2ConfigObject.AttributeMapingObject(Item) as T : default(T));
            }

            #region ISchema                  
            /// <summary>
            /// Checks whether the provided <see cref="v">IValue</see> fulfills the specified condition.
            /// </summary>
            /// <param name="v">The value to be checked.</param>
            /// <param name="msg">The message (on error).</param>
            /// <returns>True if the value fulfills the condition and false (with assigned message) otherwise.</returns>
            public override bool Validate(IValue v, ref string msg)
            {
                // Validation stops at the first invalid item, so msg holds only that item's error;
                // an empty list is valid.
                if (!(v is SAML2ConfigObject.AttributeMapingEnumField))
                    return false;
                // Each item is checked against its own schema, not the shared item schema.
                foreach (SAML2ConfigObject.AttributeMapingObject item in (SAML2ConfigObject.AttributeMapingEnumField)v)
                {
                    if (!item.Schema.Validate(item, ref msg))
                        return false;
                }
                return true;
            }
            #endregion
        }


    }
}
