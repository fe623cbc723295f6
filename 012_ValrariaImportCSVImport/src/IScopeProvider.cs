/*
 * Builds a Scope for one entity type from its field mappings.
 */
using System.Collections.Generic;
using QuaneTec.Client;
using Valraria.Import.CSVImport.JSON;

namespace Valraria.Import.CSVImport
{
	public interface IScopeProvider
	{
		Scope GetScopeFromMap(PhaseEntityType entityType, IEnumerable<JSON.MapField> fieldMap);
	}
}
