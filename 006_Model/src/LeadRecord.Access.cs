/*
 * Works out the access ids for a lead from its loaded row. FullAccess uses the private flag and
 * the owner id, and ReadAccess uses the read-private flag and the read-only id. Each falls back to
 * the public uid when its flag is zero or its stored id is not valid.
 */
using Valraria.Model;

/// <summary>
/// LeadAccess
/// </summary>
internal partial class LeadRecord
{
    public string FullAccess
    {
        get
        {
            // A flag of 0, which is also the fallback ToInt32Value is given, means the record is
            // unrestricted, so the stored id is not read at all.
            if (SecureRecordBase.DataColumn.ToInt32Value(values.Private, 0) == 0)
            {
                return UidKey.Public.Uid;
            }

            var o_ownerId = SecureRecordBase.DataColumn.ToStringOrDefault(values.Owner_Id, null);
            if (UidKey.IsValid(o_ownerId))
            {
                return o_ownerId;
            }
            else
            {
                return UidKey.Public.Uid;
            }
        }
    }

    public string ReadAccess
    {
        get
        {
            if (SecureRecordBase.DataColumn.ToInt32Value(values.ReadPriv, 0) == 0)
            {
                return UidKey.Public.Uid;
            }

            var o_readId = SecureRecordBase.DataColumn.ToStringOrDefault(values.ReadOnly_Id, null);
            if (UidKey.IsValid(o_readId))
            {
                return o_readId;
            }
            else
            {
                return UidKey.Public.Uid;
            }
        }
    }
}
