/*
 * Serialises FavoriteList entities through the generic entity transformer keyed by the "Key"
 * field, with one special case. The memberKeys field is handled as a list of entity keys, each
 * converted by an MxEntityKeyTransformer built from the list schema's item schema. All other
 * fields fall through to the base lookup, and filter clauses go to a
 * FavoriteListClauseTransformer.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
public class FavoriteListTransformer : MxEntityTransformer<global::QuaneTec.Client.Object.FavoriteListSchema, global::QuaneTec.Client.Object.FavoriteList>
{
    public FavoriteListTransformer(global::QuaneTec.Client.Object.FavoriteListSchema schema) : base(schema, "Key")
    {
    }

    public override MxTransformer GetTransformer(string scode, global::QuaneTec.Client.Object.MxObject fld)
    {
        if (MX.CaselessSysEqual(scode, "memberKeys"))
        {
            var s = Schema.Property<global::QuaneTec.Client.Object.MxEnumSchema<global::QuaneTec.Client.Object.MxEntityKeySchema, global::QuaneTec.Client.Object.MxEntityKey>>(scode);
            return new MxEnumTransformer<global::QuaneTec.Client.Object.MxEntityKeySchema, global::QuaneTec.Client.Object.MxEntityKey>(s, new MxEntityKeyTransformer(s.Item));
        }
        return base.GetTransformer(scode, fld);
    }

    public override ClauseTransformer CreateClauseTransformer()
    {
        return new FavoriteListClauseTransformer(Schema);
    }

}

}//namespace TJson
