/*
 * Declares widget configuration access, with a security context set by SetSecurity, and read by
 * key, create, update and delete within a scope.
 */
using System;
using Valraria.Model.Security;

namespace Valraria.Model.Access
{
	public interface IWidgetConfigAccess : IAccess, IDisposable
	{
		void SetSecurity(ISecContext sctx);
		bool Read(IWidgetConfigObject o, IScope scope, WidgetConfigKey key);
		bool Create(IWidgetConfigObject o, IScope scope);
		bool Update(IWidgetConfigObject o, IScope scope);
		void Delete(IWidgetConfigObject o);
	}
}
