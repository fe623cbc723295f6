/*
 * Converts UdfItem query clauses. UdfItemClauseTransformer passes its schema to the multi-value
 * base helpers, and when it is asked for a per-field transformer for a key schema it returns a
 * UdfItemKeyClauseTransformer instead of the base choice. That key clause transformer builds a
 * fresh UdfItemKeyTransformer from its key schema on each CreateTransformer call.
 */
using System.Linq;
using System.ServiceModel;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    internal class UdfItemClauseTransformer : MxMultiValueClauseTransformer
    {
        public UdfItemSchema Schema { get; protected set; }
        public UdfItemClauseTransformer(UdfItemSchema sch)
            : base()
        {
            Schema = sch;
        }
        public override bool Serialize(Clause from, ref JToken to)
        {
            return Serialize(Schema, from, ref to);
        }
        public override bool Deserialize(JToken from, ref Clause to)
        {
            return Deserialize(Schema, from, ref to);
        }
        public override MxValueClauseTransformer CreateTransformer(MxSchema sch, string scode = null)
        {
            // Key schemas get a clause transformer whose initial value transformer is null. Every
            // other schema falls through to the base selection with the same code.
            if (sch is MxKeySchema) return new UdfItemKeyClauseTransformer((MxKeySchema)sch, null);
            return base.CreateTransformer(sch, scode);
        }
    }
    internal class UdfItemKeyClauseTransformer : MxValueClauseTransformer
    {
        public MxKeySchema Schema { get; protected set; }

        public UdfItemKeyClauseTransformer(MxKeySchema sch, UdfItemKeyTransformer t)
            : base(t)
        {
            Schema = sch;

        }
        public override MxTransformer CreateTransformer()
        {
            return new UdfItemKeyTransformer(Schema);
        }
    }
}
