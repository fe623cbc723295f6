namespace Valraria.Model
{
    using System;
    using static Extensions;
    using Models;

    /// <summary>
    /// Contract for the session.
    /// </summary>
    public interface ISession
    {
        /// <summary>
        /// Gets environment belong to session
        /// </summary>
        IEnvironment Environment { get; }

        /// <summary>
        /// Gets login string
        /// </summary>
        string LoginString { get; }

        /// <summary>
        /// Gets value indicating whether login user is Valraria.GOD
        /// </summary>
        bool ImGod { get; }

        /// <summary>
        /// Gets login user
        /// </summary>
        IUserObject LoginUser { get; }
    }
}
