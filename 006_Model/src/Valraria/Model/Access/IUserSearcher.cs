/*
 * Declares a user search: Read fills results under a UserSchema and scope, filtered by an optional
 * Clause, enumerated as IUserObject.
 */
using Valraria.Model.Query;
using System;
using System.Collections.Generic;

namespace Valraria.Model.Access
{
	public interface IUserSearcher : ISearcher<IUserObject>, IAccess, IDisposable, IEnumerable<IUserObject>
	{
		ErrorCode LastErrorCode { get; }
		bool Read(UserSchema schema, IScope scope, Clause q = null, int maxRecords = 0);
		bool Read(UserSchema schema, IScope scope, Clause q, ReadOption options);
	}
}
