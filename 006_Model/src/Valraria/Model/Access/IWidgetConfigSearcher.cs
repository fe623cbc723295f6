/*
 * Declares a widget configuration search that takes a security context and reads Clause matches
 * under a schema and scope, enumerated as IWidgetConfigObject.
 */
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;

namespace Valraria.Model.Access
{
	public interface IWidgetConfigSearcher : ISearcher<IWidgetConfigObject>, IAccess, IDisposable, IEnumerable<IWidgetConfigObject>
	{
		ErrorCode LastErrorCode { get; }

		void SetSecurity(ISecContext ctx);
		bool Read(WidgetConfigSchema sch, IScope scope, Clause q, ReadOption option);
	}
}
