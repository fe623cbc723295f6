/*
 * Provides only a read operation for FavoriteList entities, fixing the entity name "FavoriteList"
 * and passing every other argument straight to the generic read base.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client
{
    public class FavoriteListReadOperation : ReadEntityOperation<FavoriteListSchema, FavoriteList>
    {
        public FavoriteListReadOperation(MxEntityTransformer<FavoriteListSchema, FavoriteList> transformer,
                                         FavoriteListSchema schema,
                                         Scope scope, Clause query)
            : base("FavoriteList", transformer, schema, scope, query)
        { }
    }
}
