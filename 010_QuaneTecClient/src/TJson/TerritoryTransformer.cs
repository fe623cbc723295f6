/*
 * Maps territory entities to JSON through the generic entity transformer, with Key as the key
 * code. It adds nothing else, and asking it for a clause transformer throws.
 */
using System;
using Newtonsoft.Json.Linq;
using System.ServiceModel.Channels;

using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Query;
using QuaneTec.Client;
namespace QuaneTec.Client.TJson
{
    public class TerritoryTransformer : MxEntityTransformer<TerritorySchema, Territory>
    {
        public TerritoryTransformer(TerritorySchema schema) : base(schema, "Key")
        { }
        public override ClauseTransformer CreateClauseTransformer()
        {
            throw new NotImplementedException();
        }
    }
}
