/*
 * Schema for a single notification target object. It registers the target's three fields and
 * creates and validates NotificationTargetObject instances.
 */
using System;
using System.Linq;
using Valraria.Data;

namespace Valraria.Model
{
    public class NotificationTargetSchema : Valraria.Model.MxObjectSchema
    {
        public override string ValrariaType { get { return "NotificationTarget"; } }

        public NotificationTargetSchema (IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            Version = new VersionInfo(0, 1);
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(NotificationTargetObject)))
                return new NotificationTargetObject(this) as T;

            return default(T);
        }

        /// <summary>
        /// Registers three fields: a recipient key field whose key factory produces
        /// NotificationTargetKey, an XML field, and a string field that cannot be assigned and has
        /// an empty Queryable list. Each Add call receives propertyName.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(Code, "!e!"), c => new MxInt32KeySchema("Recipient", AContext, c, x => new NotificationTargetKey(x)), propertyName);
            Add(new FieldCode(Code, "33!"), c => new XmlSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "KZ!"), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // A type mismatch fails before DoValidate is reached.
            if (v == null || !typeof(NotificationTargetObject).IsAssignableFrom(v.GetType())) return false;
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
