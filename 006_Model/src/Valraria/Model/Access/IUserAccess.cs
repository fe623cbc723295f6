/*
 * Declares user record access: reading by UidKey within a scope, plus create, update and delete.
 */
using System;

namespace Valraria.Model.Access
{
	public interface IUserAccess : IAccess, IDisposable
	{
		IUserObject Read(UserSchema sch, IScope scope, UidKey key);
		bool Create(IUserObject o, IScope scope);
		bool Update(IUserObject o, IScope scope);
		void Delete(IUserObject o);
	}
}
