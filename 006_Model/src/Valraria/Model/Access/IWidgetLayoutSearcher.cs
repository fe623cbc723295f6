/*
 * Declares a widget layout search that takes a security context and reads Clause matches under a
 * schema and scope, enumerated as IWidgetLayoutObject.
 */
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;

namespace Valraria.Model.Access
{
	public interface IWidgetLayoutSearcher : ISearcher<IWidgetLayoutObject>, IAccess, IDisposable, IEnumerable<IWidgetLayoutObject>
	{
		ErrorCode LastErrorCode { get; }

		void SetSecurity(ISecContext ctx);
		bool Read(WidgetLayoutSchema sch, IScope scope, Clause q, ReadOption option);
	}
}
