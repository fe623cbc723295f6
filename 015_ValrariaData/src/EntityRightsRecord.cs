using System;
using Valraria.SharedUtilities;
namespace Valraria.Data
{
    /// <summary>
    /// This class contains owner field rights for a
    /// specified entity. This includes a bitwise field for read and full access 
    /// rights along with the owner_id
    /// </summary>
    [Serializable]
    public class EntityRightsRecord
    {
        /// <summary>
        /// Rights and Owner_Id are stored as passed, without any check.
        /// </summary>
        internal int Rights;
        internal string Owner_Id;
        
        /// <summary>
        /// Only code in the same assembly can create this record.
        /// </summary>
        internal EntityRightsRecord(int rights, string owner_id)
        {
            this.Rights = rights;
            this.Owner_Id = owner_id;
        }
    }
}
