/*
 * Implements ISession with constant answers: Environment, LoginString and LoginUser always return
 * null, and ImGod always returns true, so nothing here depends on a login.
 */
namespace Valraria.Model
{
    using System;

    public class Session : ISession
    {
        #region ISession Members

        public IEnvironment Environment
        {
            get { return null; }
        }

        public string LoginString
        {
            get { return null; }
        }

        public bool ImGod
        {
            get { return true; }
        }

        public IUserObject LoginUser
        {
            get { return null; }
        }

        #endregion
    }
}
