namespace Valraria.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// Scope containes exclude codes
    /// </summary>
    public interface IScope
    {
        /// <summary>
        /// Checked if scope contains field
        /// </summary>
        /// <param name="scode">Field code</param>
        /// <returns>
        /// True - if scope contais field code
        /// </returns>
        bool Contains(string scode);

        /// <summary>
        /// Gets exclude field codes of the scope
        /// </summary>
        /// <returns>
        ///  Sequence of exclude field codes
        /// </returns>
        IEnumerable<string> GetScope();

        /// <summary>
        /// Gets scope of sub-fields for the given property scope
        /// </summary>
        /// <param name="scode">
        /// Property scope code
        /// </param>
        /// <returns>
        /// Empty scope, if <paramref name="scode"/> is not a property scope;
        /// overwise property scope
        /// </returns>
        IScope GetPropertyScope(string scode);

        /// <summary>
        /// Sets scope of the fields
        /// </summary>
        /// <param name="scope">scope of the fields, if null - scope is disabled</param>
        void SetScope(IScope scope);
    }
}
