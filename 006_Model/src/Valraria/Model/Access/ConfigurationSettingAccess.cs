namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of configuration setting object.
    /// </summary>
    public interface IConfigurationSettingAccess : IAccess
    {
        /// <summary>
        /// Sets the security context used by this access object.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);

        /// <summary>
        /// Create only; see CreateOrUpdate for the combined form.
        /// </summary>
        bool Create(IConfigurationSettingObject o, IScope scope);

        /// <summary>
        /// Single call covering both the create and update cases.
        /// </summary>
        bool CreateOrUpdate(IConfigurationSettingObject o, IScope scope);

        /// <summary>
        /// Returns a new object rather than filling a passed-in one.
        /// </summary>
        IConfigurationSettingObject Read(ConfigurationSettingSchema sch, ConfigurationSettingKey key, IScope scope);

        /// <summary>
        /// Updates the given object.
        /// </summary>
        bool Update(IConfigurationSettingObject o, IScope scope);

        /// <summary>
        /// Overload that also takes a Clause of criteria.
        /// </summary>
        bool Update(IConfigurationSettingObject o, IScope scope, Clause q);

        /// <summary>
        /// Deletes the given object.
        /// </summary>
        void Delete(IConfigurationSettingObject o);

        /// <summary>
        /// Deletes by criteria rather than by object.
        /// </summary>
        void Delete(Clause q);
    }

    /// <summary>
    /// Configuration setting searcher
    /// </summary>
    public interface IConfigurationSettingSearcher :
        ISearcher<IConfigurationSettingObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Sets the security context for this searcher.
        /// </summary>
        void SetSecurity(Security.ISecContext sctx);

        /// <summary>
        /// The result is false on error, with LastErrorCode holding the code.
        /// </summary>
        bool Read(ConfigurationSettingSchema sch, IScope scope, Clause q, ReadOption options);
    }
}
