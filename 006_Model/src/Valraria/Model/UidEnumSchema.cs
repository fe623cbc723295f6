using System;

namespace Valraria.Model
{
    /// <summary>
    /// Defines an enum of keys.
    /// </summary>
    public class UidKeyEnumSchema : MxEnum2Schema<UidKeySchema>
    {
        /// <summary>
        /// Construct a UidKeyEnum field of the specified name.
        /// </summary>
        /// <param name="ctx">The context to use</param>
        /// <param name="code">The field code for this field.</param>
        public UidKeyEnumSchema(IAccessContext ctx, FieldCode code)
            : base(FieldName.Keys, ctx, code)
        {
            // Each list item is a UidKeySchema whose field code sits under this list's code.
            Item = new UidKeySchema(ctx, new FieldCode(code, FieldName.Key));
            // Lists of this schema hold several keys by default.
            SingleSelect = false;
        }

        /// <summary>
        /// Construct a UidKeyEnum field of the specified name.
        /// </summary>
        /// <param name="ctx">The context to use</param>
        /// <param name="code">The field code for this field.</param>
        public UidKeyEnumSchema(IAccessContext ctx, FieldCode code, Func<KeySchema, MxKey> keyCreator)
            : base(FieldName.Keys, ctx, code)
        {
            // keyCreator decides which concrete key object each item schema creates.
            Item = new UidKeySchema(ctx, new FieldCode(code, FieldName.Key), keyCreator);
            SingleSelect = false;
        }

        /// <summary>
        /// Get the default qurey operators of a schema.
        /// Default is "=", "&lt;&gt;", "&lt;=" and "&gt;=".
        /// </summary>
        /// <returns>default operators</returns>
        public override string[] GetDefaultOperators()
        {
            // Only these four operators are offered for queries by default.
            return new string[] { "=", "<>", "<=", ">=" };
        }

        /// <summary>
        /// Create an object of this schema.
        /// </summary>
        /// <typeparam name="T">type of the object to create</typeparam>
        /// <returns>wrapper object</returns>
        public override T CreateObject<T>()
        {
            // A request for a single key type is passed to the item schema; every other type gets
            // the whole list.
            if (typeof(UidKey).IsAssignableFrom(typeof(T)))
                return Item.CreateObject<T>();
            return new UidKeyEnum(this) as T;
        }

        /// <summary>
        /// get default attributes which are associated with this instance.
        /// this call is useful for building generic editing controls
        /// </summary>
        /// <param name="attrb">Attributes</param>
        public override void GetAttributes(Attributes attrb)
        {
            // The multi-select attribute always follows SingleSelect, so editors show several
            // selections when SingleSelect is false.
            attrb.SetValue(Attrib.AllowMultiSelect, !SingleSelect);
            attrb.SetValue(Attrib.UseCode, false);
        }

        /// <summary>
        /// Validate the entity data
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            // Every value passes; no per-key check is made here.
            return true;
        }
    }

    /// <summary>
    /// Defines an enum of keys.
    /// </summary>
    public class UidEnumSchema : UidKeyEnumSchema
    {
        /// <summary>
        /// Construct a UidEnum field of the specified name.
        /// </summary>
        /// <param name="ctx">The context to use</param>
        /// <param name="code">The field code for this field.</param>
        public UidEnumSchema(IAccessContext ctx, FieldCode code) : base(ctx, code, (c) => { return new UidKey(c); })
        {
        }
    }

}
