/*
 * Builds the property schemas of AuditLog objects and creates them. Entries are routed by their
 * "key" code: Info, Org and New become MxMutableSchema properties, and the key becomes an
 * MxKeySchema for AuditLogKey.
 */
using System;

namespace QuaneTec.Client.Object
{
	public class AuditLogSchema : MxEntitySchema
	{
	    public AuditLogSchema(MxEnvironment env, FieldCode code)
	        : base(env, code)
	    {
	    }

        /// <summary>
        /// Overrides the public entry point directly and makes no compatibility level check.
        /// Unmatched codes go to the base class, and its result is returned.
        /// </summary>
        public override bool AddProperty(SchemaEntry o)
	    {
            var success = true;

			var scode = o.Property<MxString>("key").Value;
			var fld = new FieldCode(Code, scode);
			if (MX.CaselessSysEqual(scode, "key"))
			{
				AddProperty(scode, new MxKeySchema(Environment, fld, () => new AuditLogKey(), o));
            }
            else if (MX.CaselessSysEqual(scode, "Info") ||
				MX.CaselessSysEqual(scode, "Org") || MX.CaselessSysEqual(scode, "New"))
            {
                AddProperty(scode, new MxMutableSchema(Environment, fld, o));
            }
            else
            {
                success = base.AddProperty(o);
            }

            return success;
	    }


	    public override MxObject CreateObject()
	    {
	        return new AuditLog(this);
	    }

	    /// <summary>
	    /// Only the key code gets a default property. Other codes return false.
	    /// </summary>
	    protected override bool CreateDefaultProperty(string scode)
	    {
            if (!MX.CaselessSysEqual("key", scode))
            {
                return false;
            }

            AddProperty("Key", x => new MxKeySchema(Environment,x, () => new AuditLogKey()));

            return true;
        }
	}
}
