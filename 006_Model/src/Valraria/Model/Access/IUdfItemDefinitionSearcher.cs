using Valraria.Model.Query;
using System;
using System.Collections.Generic;

namespace Valraria.Model.Access
{
	/// <summary>
	/// Extension of ISearcher, customizing Read for udf definitions search.
	/// </summary>
	public interface IUdfItemDefinitionSearcher : ISearcher<IUdfItem>, IAccess, IDisposable, IEnumerable<IUdfItem>
	{
		/// <summary>
		/// Holds the reason for the most recent failed Read, since Read itself only reports success
		/// as a bool.
		/// </summary>
		ErrorCode LastErrorCode { get; }

		/// <summary>
		/// Read the search result for Udf definitions, into the schema.
		/// </summary>
		/// <param name="typeId">Read item type</param>
		/// <param name="schema">Schema to read into</param>
		/// <param name="scope">Confines the search</param>
		/// <param name="q">Match condition</param>
		/// <param name="options">Read options</param>
		bool Read(int typeId, UdfItemSchema schema, IScope scope, Clause q, ReadOption options);
	}
}
