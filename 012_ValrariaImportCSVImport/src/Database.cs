/*
 * Declares the persistence contract the import uses against the client API, plus an internal
 * numbering of entity kinds. Each Insert or Update returns a bool and passes API feedback back
 * through the ref apiMessage string. QueryDatabase runs a Clause against one schema and returns
 * the matching records within the given scope.
 */
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using System.Collections.Generic;
namespace Valraria.Import.CSVImport
{
	/// <summary>
	/// The values are explicit and not contiguous, so they must be kept as written rather than
	/// renumbered.
	/// </summary>
	internal enum EntityType { Unknown = 0, AddressBook = 1,  Opportunity = 2, Campaign = 3, CustomerService = 5, Lead = 19 }

    public interface IDatabase
    {
        bool Insert(AbEntry entry, AbEntrySchema abschema, Scope scope, ref string apiMessage);
        bool Update(AbEntry entry, AbEntrySchema abschema, Scope scope, ref string apiMessage);
        bool Insert(Address entry, AddressSchema schema, Scope scope, ref string apiMessage);
        bool Update(Address entry, AddressSchema schema, Scope scope, ref string apiMessage);
        /// <summary>
        /// Address keys are linked and read apart from the entity records, for both address-book
        /// entries and leads, and ReadAddressKey returns the key as a string.
        /// </summary>
        bool UpdateAddressKey(AbEntrySchema abschema, AbEntryKey entryKey, AddressKey addressKey, ref string apiMessage);
        bool UpdateAddressKey(LeadSchema leadschema, LeadKey entryKey, AddressKey addressKey, ref string apiMessage);
        string ReadAddressKey(AbEntrySchema abschema, AbEntryKey entryKey);
        string ReadAddressKey(LeadSchema leadschema, LeadKey entryKey);
        bool Insert(Opportunity entry, OpportunitySchema schema, Scope scope, ref string apiMessage);
        bool Update(Opportunity entry, OpportunitySchema schema, Scope scope, ref string apiMessage);
        bool Insert(Case entry, CaseSchema schema, Scope scope, ref string apiMessage);
        bool Update(Case entry, CaseSchema schema, Scope scope, ref string apiMessage);
        /// <summary>
        /// Notes can only be inserted, as the contract has no Note update or query.
        /// </summary>
        bool Insert(Note entry, NoteSchema schema, Scope scope, ref string apiMessage);
        bool Insert(Lead entry , LeadSchema abschema, Scope scope, ref string apiMessage);
        bool Update(Lead entry, LeadSchema abschema, Scope scope, ref string apiMessage);
        IEnumerable<AbEntry> QueryDatabase(Clause query, AbEntrySchema schema, Scope scope, ref string apiMessage);
        IEnumerable<Opportunity> QueryDatabase(Clause query, OpportunitySchema schema, Scope scope, ref string apiMessage);
        IEnumerable<Case> QueryDatabase(Clause query, CaseSchema schema, Scope scope, ref string apiMessage);
        IEnumerable<Lead> QueryDatabase(Clause query, LeadSchema schema, Scope scope, ref string apiMessage);
        IEnumerable<Address> QueryDatabase(Clause query, AddressSchema schema, Scope scope, ref string apiMessage);    
    }
}
