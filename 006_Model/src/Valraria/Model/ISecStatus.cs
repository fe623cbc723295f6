namespace Valraria.Model
{
    /// <summary>
    /// SecStatus contract as list of scodes that are not visible
    /// </summary>
    public interface ISecStatus : IValue
    {
        /// <summary>
        /// Gets value indicating that this SecStatus 
        /// allows to create objects.
        /// </summary>
        bool CanCreate { get; }

        /// <summary>
        /// Gets value indicating that this SecStatus 
        /// allows to read objects.
        /// </summary>
        bool CanRead { get; }

        /// <summary>
        /// Gets value indicating that this SecStatus 
        /// allows to create update.
        /// </summary>
        bool CanUpdate { get; }

        /// <summary>
        /// Gets value indicating that this SecStatus 
        /// allows to delete objects.
        /// </summary>
        bool CanDelete { get; }

        /// <summary>
        /// Create new SecStatus basing on this one
        /// </summary>
        /// <param name="read">
        /// Read override
        /// </param>
        /// <param name="create">
        /// Create override
        /// </param>
        /// <param name="update">
        /// Update override
        /// </param>
        /// <param name="delete">
        /// Delete override
        /// </param>
        /// <returns>
        /// Clone SecStatus
        /// </returns>
        ISecStatus Clone(bool? read, bool? create, bool? update, bool? delete);
    }
}
