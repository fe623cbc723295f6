/*
 * Exposes the privilege set that a security context returns, as read-only flags: a few general
 * permissions about public and private entries, other users' private entries and notes, and system
 * UDFs, then a read, insert, modify and delete flag for each data area, such as address book
 * entries, addresses, notes, documents, cases, opportunities, campaigns, UDFs, UDF setups, product
 * setup, leads and user groups.
 */
namespace Valraria.Model.Security
{
    public interface IPrivilege
    {
        /// <summary>
        /// General permissions not tied to one data area; the first two split public entries from
        /// private ones.
        /// </summary>
        bool AllowPublicEntries { get; }
        bool AllowPrivateEntries { get; }
        bool AllowModifyOtherUsersPrivateEntries { get; }
        bool AllowModifyDeleteOtherUsersNotes { get; }
        bool AllowModifySystemUdfs { get; }

        /// <summary>
        /// From here on, each data area has four flags, in the order read, insert, modify, delete.
        /// </summary>
        bool ReadAbEntries { get; }
        bool InsertAbEntries { get; }
        bool ModifyAbEntries { get; }
        bool DeleteAbEntries { get; }
        bool ReadAddress { get; }
        bool InsertAddress { get; }
        bool ModifyAddress { get; }
        bool DeleteAddress { get; }
        bool ReadNotes { get; }
        bool InsertNotes { get; }
        bool ModifyNotes { get; }
        bool DeleteNotes { get; }
        bool ReadDocuments { get; }
        bool InsertDocuments { get; }
        bool ModifyDocuments { get; }
        bool DeleteDocuments { get; }
        bool ReadCsCases { get; }
        bool InsertCsCases { get; }
        bool ModifyCsCases { get; }
        bool DeleteCsCases { get; }
        bool ReadOpportunities { get; }
        bool InsertOpportunities { get; }
        bool ModifyOpportunities { get; }
        bool DeleteOpportunities { get; }
        bool ReadCampaign { get; }
        bool InsertCampaign { get; }
        bool ModifyCampaign { get; }
        bool DeleteCampaign { get; }
        /// <summary>
        /// For UDFs and UDF setups the insert flag comes before read, but the same four flags are
        /// present.
        /// </summary>
        bool InsertUdfs { get; }
        bool ReadUdfs { get; }
        bool ModifyUdfs { get; }
        bool DeleteUdfs { get; }
        bool InsertUdfSetups { get; }
        bool ReadUdfSetups { get; }
        bool ModifyUdfSetups { get; }
        bool DeleteUdfSetups { get; }
        bool ReadProductSetup { get; }
        bool InsertProductSetup { get; }
        bool ModifyProductSetup { get; }
        bool DeleteProductSetup { get; }
        bool ReadLead { get; }
        bool InsertLead { get; }
        bool ModifyLead { get; }
        bool DeleteLead { get; }
        bool ReadUserGroup { get; }
        bool InsertUserGroup { get; }
        bool ModifyUserGroup { get; }
        bool DeleteUserGroup { get; }
    }
}
