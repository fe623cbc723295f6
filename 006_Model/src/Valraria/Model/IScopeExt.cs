namespace Valraria.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// Extesion for IScope, contains list of the <see cref="IScope"/> objects
    /// </summary>
    public interface IScopeExt : IScope
    {
        /// <summary>
        /// Gets scope code
        /// </summary>
        string Code { get; }

        /// <summary>
        /// Gets schema of the growth property scope
        /// </summary>
        MxFieldSchema Schema { get; }

        /// <summary>
        /// Gets implicit scope for sub-fields
        /// </summary>
        IScope Scope { get; }

        /// <summary>
        /// Gets extended subscopes of the scope
        /// </summary>
        /// <returns>
        /// Sequence of sub-scopes included into scope
        /// </returns>
        IEnumerable<IScopeExt> GetScopeExt();

        /// <summary>
        /// Gets exclude subscopes of the sope
        /// </summary>
        /// <returns>
        /// Sequence of sub-scopes excluded from scope
        /// </returns>
        IEnumerable<IScopeExt> GetExcludedScope();
    }
}
