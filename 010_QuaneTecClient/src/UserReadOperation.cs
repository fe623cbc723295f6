/*
 * Provides only a read operation for User entities, fixing the entity name "User" and the type
 * arguments of the generic read base while passing the transformer, schema, scope and query
 * through unchanged.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client
{
    public class UserReadOperation : ReadEntityOperation<UserSchema, User>
    {
        public UserReadOperation(MxEntityTransformer<UserSchema, User> transformer,
                                         UserSchema schema,
                                         Scope scope, Clause query)
            : base("User", transformer, schema, scope, query)
        { }
    }
}
