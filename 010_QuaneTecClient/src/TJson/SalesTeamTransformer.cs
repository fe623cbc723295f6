/*
 * Maps sales team entities to and from JSON through the generic entity transformer, with Key as
 * the key code. For key fields under the code Key, it returns an Int32 key transformer instead of
 * the base choice. Asking it for a clause transformer throws NotImplementedException.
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
    public class SalesTeamTransformer : MxEntityTransformer<SalesTeamSchema, SalesTeam>
    {
        public SalesTeamTransformer(SalesTeamSchema schema) : base(schema, "Key")
        { }
        public override MxTransformer GetTransformer(string scode, MxObject fld)
        {
            if (fld is MxKey)
            {
                if (MX.CaselessSysEqual(scode, "Key"))
                {
                    return new MxInt32KeyTransformer(null);
                }
                return base.GetTransformer(scode, fld);
            }
            return base.GetTransformer(scode, fld);
        }
        public override ClauseTransformer CreateClauseTransformer()
        {
            throw new NotImplementedException();
        }
    }
}
