/*
 * Declares widget layout access, with a security context set by SetSecurity, and read by key,
 * create, update and delete within a scope.
 */
using System;
using Valraria.Model.Security;

namespace Valraria.Model.Access
{
	public interface IWidgetLayoutAccess : IAccess, IDisposable
	{
		void SetSecurity(ISecContext sctx);
		bool Read(IWidgetLayoutObject o, IScope scope, WidgetLayoutKey key);
		bool Create(IWidgetLayoutObject o, IScope scope);
		bool Update(IWidgetLayoutObject o, IScope scope);
		void Delete(IWidgetLayoutObject o);
	}
}
