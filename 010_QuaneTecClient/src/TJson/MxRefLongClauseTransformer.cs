/*
 * Converts clauses on long reference values. The base class receives the value transformer passed
 * in, and CreateTransformer returns a new MxRefLongTransformer built from the stored schema on
 * each call.
 */
using System.ServiceModel;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    internal class MxRefLongClauseTransformer : MxValueClauseTransformer
    {
        public MxRefLongSchema Schema { get; protected set; }

        public MxRefLongClauseTransformer(MxRefLongSchema sch, MxRefLongTransformer t)
            : base(t)
        {
            Schema = sch;

        }
        public override MxTransformer CreateTransformer()
        {
            return new MxRefLongTransformer(Schema);
        }
    }
}
