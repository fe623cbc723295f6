namespace Valraria.Model.Access
{
    using System.Linq;

    using Valraria.Model.Query;
    using Models;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of email profile object.
    /// </summary>
    public interface IEmailProfileAccess : IAccess
    {
        /// <summary>
        /// Reads email profile by its unique key. 
        /// </summary>
        /// <param name="schema">
        /// An email profile schema used for writing emails.
        /// </param>
        /// <param name="scope">
        /// Scope (set of columns withing table) to be read.
        /// </param>
        /// <param name="key">
        /// Unique email profile key.
        /// </param>
        /// <returns>
        /// Email profile instance.
        /// </returns>
        IEmailProfileObject ReadById(
            EmailProfileSchema schema, IScope scope, EmailProfileKey key);

        /// <summary>
        /// Creates email profile at the repository level.
        /// </summary>
        /// <param name="o">
        /// Email profile to be created.
        /// </param>
        /// <param name="scope">
        /// Email profile scope.
        /// </param>
        /// <param name="IgnoreAbEntryUpdate">
        /// When true, it will skip any update to the parent ab entry.
        /// </param>
        /// <returns>
        /// True, if creation of email profile has been done successfully. 
        /// Otherwise, false.
        /// </returns>
        bool Create(IEmailProfileObject o, IScope scope, bool IgnoreAbEntryUpdate);

        /// <summary>
        /// Updates email profile at the repository level. 
        /// </summary>
        /// <param name="o">
        /// Email profile to be updated.
        /// </param>
        /// <param name="scope">
        /// Email profile scope.
        /// </param>
        /// <param name="IgnoreAbEntryUpdate">
        /// When true, it will skip any update to the parent ab entry.
        /// </param>
        /// <returns>
        /// True, if update of email profile has been done successfully. 
        /// Otherwise, false.
        /// </returns>
        bool Update(IEmailProfileObject o, IScope scope, bool IgnoreAbEntryUpdate);

        /// <summary>
        /// Deletes email profile from the database.
        /// </summary>
        /// <param name="o">
        /// Email profile to be deleted.
        /// </param>
        /// <param name="IgnoreAbEntryUpdate">
        /// When true, it will skip any update to the parent ab entry.
        /// </param>
        void Delete(IEmailProfileObject o, bool IgnoreAbEntryUpdate);
    }

    /// <summary>
    /// Email profile searcher
    /// </summary>
    public interface IEmailProfileSearcher :
        ISearcher<IEmailProfileObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Reads email profile list based on sql-like statement <paramref name="q"/>.
        /// </summary>
        /// <param name="schema">
        /// Email profile schema used for creating and writing emails.
        /// </param>
        /// <param name="scope">
        /// Scope of the entity - set of fields that willb be read.
        /// </param>
        /// <param name="q">
        /// String criteria.
        /// </param>
        /// <param name="maxRecords">
        /// How many email profile records to read.
        /// </param>
        /// <returns>
        /// True, if did not finish by error; otherwise, false - reading operation
        /// has not been completed succesfully.
        /// </returns>
        bool Read(EmailProfileSchema schema, IScope scope, Clause q, int maxRecords = 0);

        /// <summary>
        /// Overload taking a ReadOption in place of a record count; it reports errors through the
        /// same bool result and LastErrorCode.
        /// </summary>
        bool Read(EmailProfileSchema schema, IScope scope, Clause q, ReadOption option);
    }
}
