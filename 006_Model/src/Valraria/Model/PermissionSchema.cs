/*
 * Field schema for PermissionField. It creates the value, offers no default query operators, and
 * validates by type only, accepting any combination of flags.
 */
using System.Text;
using Valraria.Data;

namespace Valraria.Model
{
    public class PermissionSchema : MxFieldSchema
    {
        /// <summary>
        /// MxType is a plain constant, while ValrariaType comes from the string table, so the two
        /// need not match.
        /// </summary>
        public const string MxType = "PermissionField";

        public override string ValrariaType { get { return StringTable.GetString(59972); } }

        public PermissionSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        public override string[] GetDefaultOperators()
        {
            return new string[0];
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(PermissionField)))
                return new PermissionField(this) as T;

            return default(T);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null || !typeof(PermissionField).IsAssignableFrom(v.GetType())) return false;
            return true;
        }
    }
}
