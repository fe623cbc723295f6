/*
 * Defines a family of status schemas that share four read-only boolean fields and carry no default
 * property. The base schema is non-assignable, versioned at 0.2, and accepts any non-null value in
 * Validate without checking its type. Four subclasses reuse those fields and that validation,
 * changing only CreateObject. Each returns its own field class for a compatible T and default(T)
 * otherwise.
 */
using System;
using Valraria.Data;

namespace Valraria.Model
{
    public class SecStatusSchema : MxMultiValueSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public override string ValrariaType
        {
            get { return StringTable.GetString(26064); }
        }

        public SecStatusSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            // With no default property and Assignable false, the status value as a whole cannot be
            // assigned.
            DefaultProperty = null;
            Assignable = false;
            Version = Version_Current;
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
            {
                return false;
            }

            // There is no type check, so any non-null IValue passes here and in every subclass.
            return true;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Each of the four flags is a non-assignable boolean.
            var user = Add(new FieldCode(Code, StringTable.GetString(26087)), c => new BooleanSchema(AContext, c) { Assignable = false }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26089)), c => new BooleanSchema(AContext, c) { Assignable = false }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26097)), c => new BooleanSchema(AContext, c) { Assignable = false }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26107)), c => new BooleanSchema(AContext, c) { Assignable = false }, propertyName);
        }

        public override T CreateObject<T>()
        {
            // Builds a SecStatusField unconditionally; when T is incompatible, `as` turns the
            // result into null.
            return new SecStatusField(this) as T;
        }
    }

    /// <summary>
    /// Inherits fields and validation; only the created field type differs.
    /// </summary>
    public class SecStatus2LvlSchema : SecStatusSchema
    {
        public SecStatus2LvlSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        /// <summary>
        /// Unlike the base class, this checks compatibility first and returns default(T) without
        /// building a field.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(SecStatus2LvlField)))
            {
                return new SecStatus2LvlField(this) as T;
            }

            return default(T);
        }
    }

    /// <summary>
    /// Same pattern as SecStatus2LvlSchema, producing SecStatus2LvlApplField.
    /// </summary>
    public class SecStatus2LvlApplSchema : SecStatusSchema
    {
        public SecStatus2LvlApplSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(SecStatus2LvlApplField)))
            {
                return new SecStatus2LvlApplField(this) as T;
            }

            return default(T);
        }
    }

    /// <summary>
    /// Same pattern, producing SecStatus2LvlExField.
    /// </summary>
    public class SecStatus2LvlExSchema : SecStatusSchema
    {
        public SecStatus2LvlExSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(SecStatus2LvlExField)))
            {
                return new SecStatus2LvlExField(this) as T;
            }

            return default(T);
        }
    }

    /// <summary>
    /// Same pattern, producing OpportunitySecStatusField.
    /// </summary>
    public class OpportunitySecStatusSchema : SecStatusSchema
    {
        public OpportunitySecStatusSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {

        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(OpportunitySecStatusField)))
            {
                return new OpportunitySecStatusField(this) as T;
            }

            return default(T);
        }
    }
}
