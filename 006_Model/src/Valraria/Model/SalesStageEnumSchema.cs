/*
 * Schema for a sales stage enum field that is not single-select. It builds SalesStageEnumList
 * values and checks them item by item through each stage's own schema.
 */
namespace Valraria.Model
{
	public sealed class SalesStageEnumSchema : MxEnumSchema
	{

        public override string ValrariaType
        {
            get
            {
                return "SalesStageEnum";
            }
        }

        public SalesStageEnumSchema(IAccessContext ctx, FieldCode code, string name = null) : base(ctx, code, name)
        {
            this.SingleSelect = false;
        }

        /// <summary>
        /// Only a T that SalesStageEnumList can be assigned to gets a new list; any other T yields
        /// default(T).
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(SalesStageEnumList)))
                return new SalesStageEnumList(this) as T;
            return default(T);
        }

        /// <summary>
        /// Fails on null or on a value that is not an ISalesStageEnumField. It stops at the first
        /// item whose schema rejects it, leaving that schema's message in msg; an empty list
        /// passes.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null) return false;
            if (!typeof(ISalesStageEnumField).IsAssignableFrom(v.GetType())) return false;

            foreach (ISalesStageObject item in (ISalesStageEnumField)v)
            {
                if (!item.Schema.Validate(item, ref msg))
                    return false;
            }

            return true;
        }
    }
}
