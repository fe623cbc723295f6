/*
 * Turns one imported row into a typed record for each supported entity kind, driven by a module
 * prefix, that kind's schema, a schema provider and the field map. Every method that takes a Scope
 * also hands back a second Scope through an out parameter, so a caller gets the record and a
 * filtered scope together. Address and note conversion take no scope.
 */
using System.Collections.Generic;
using Valraria.Import.CSVImport.JSON;
using QuaneTec.Client;
using QuaneTec.Client.Object;

namespace Valraria.Import.CSVImport
{
	public interface ITransform
	{
		/// <summary>
		/// Company, individual and contact conversion share one signature and one AbEntrySchema
		/// type, so the caller chooses the method by entity kind.
		/// </summary>
		AbEntry TransformRowToCompany(string modulePrefix, ImportRow row, AbEntrySchema shcema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope);
		AbEntry TransformRowToIndividual(string modulePrefix, ImportRow row, AbEntrySchema shcema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope);
		AbEntry TransformRowToContact(string modulePrefix, ImportRow row, AbEntrySchema shcema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope);
		Address TransformRowToAddress(string modulePrefix, ImportRow row, AddressSchema shcema, ISchemaProvider schemaProvider, IEnumerable<MapField> map);
		Opportunity TransformRowToOpportunity(string modulePrefix, ImportRow row, OpportunitySchema shcema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope);
		Case TransformRowToCase(string modulePrefix, ImportRow row, CaseSchema shcema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope);
		Lead TransformRowToLead(string modulePrefix, ImportRow row, LeadSchema shcema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope);
		/// <summary>
		/// Takes no module prefix or schema provider and returns a list, so one row can yield
		/// several notes.
		/// </summary>
		List<Note> TransformRowToNoteList(ImportRow r, NoteSchema schema, IEnumerable<MapField> map);
	}
}
