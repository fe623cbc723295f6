/*
 * Reads record schemas from an MxEnvironment, with separate default-schema readers for
 * address-book entries, opportunities and cases, and loads item lists for schema fields.
 */
using System.Collections.Generic;
using QuaneTec.Client;
using QuaneTec.Client.Object;

namespace Valraria.Import.CSVImport
{
	public interface ISchemaProvider
	{
		AbEntrySchema ReadAbEntrySchema(MxEnvironment env);
		AbEntryDefaultSchema ReadAbEntryDefaultSchema(MxEnvironment env);
		OpportunitySchema ReadOpportunitySchema(MxEnvironment env);
		OpportunityDefaultSchema ReadOpportunityDefaultSchema(MxEnvironment env);
		CaseSchema ReadCaseSchema(MxEnvironment env);
		CaseDefaultSchema ReadCaseDefaultSchema(MxEnvironment env);
		LeadSchema ReadLeadSchema(MxEnvironment env);
		AddressSchema ReadAddressSchema(MxEnvironment env);
		NoteSchema ReadNoteSchema(MxEnvironment env);
		/// <summary>
		/// Receives a schema together with a list of strings.
		/// </summary>
		void InitializeTableFieldItems(MxEntrySchema schema, List<string> map);
		/// <summary>
		/// Returns a field's items as untyped objects.
		/// </summary>
		List<object> GetFieldItems(MxEntrySchema schema, string field);
	}
}
