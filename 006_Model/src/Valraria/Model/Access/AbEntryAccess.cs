namespace Valraria.Model.Access
{
    using System;
    using System.Collections.Generic;
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of address book entry object.
    /// </summary>
    public interface IAbEntryAccess : IAccess
    {
        /// <summary>
        /// Creates address book entry at the repository level.
        /// </summary>
        bool Create(IAbEntryObject o, AbEntryAccessOptions opt);

        /// <summary>
        /// Reads address book entry by its unique key.
        /// </summary>
        IAbEntryObject Read(AbEntrySchema sch, IScope scope, AbEntryKey key);

        /// <summary>
        /// Updates address book entry at the repository level.
        /// </summary>
        bool Update(IAbEntryObject o, AbEntryAccessOptions opt);

        /// <summary>
        /// Deletes address book entry from the database.
        /// </summary>
        void Delete(IAbEntryObject o);

        /// <summary>
        /// Validates address book entry fields.
        /// </summary>
        void Validate(IAbEntryObject o, ref List<ValidationFieldCheck> v);

        /// <summary>
        /// Sets security context.
        /// </summary>
        void SetSecurity(Security.ISecContext ctx);
    }

    /// <summary>
    /// Cache of the address book entry objects
    /// </summary>
    public interface IAbEntryObjectCache<T> : IEnumerable<T>
        where T : class, IAbEntryObject
    {
        /// <summary>
        /// Gets number of the cached objects
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Returns a bool, so adding can report that nothing was added.
        /// </summary>
        bool Add(T o);

        /// <summary>
        /// Adds by key alone, without the object itself.
        /// </summary>
        bool Add(AbEntryKey key);

        /// <summary>
        /// Unlike Add, this has no result, so it returns nothing to signal a key already present.
        /// </summary>
        void AddOrSet(T o);

        /// <summary>
        /// Key-only form of AddOrSet.
        /// </summary>
        void AddOrSet(AbEntryKey key);

        /// <summary>
        /// The bool reports whether the key was found. On false, o holds whatever the
        /// implementation assigns, since an out parameter must always be set.
        /// </summary>
        bool Get(AbEntryKey key, out T o);

        /// <summary>
        /// Tests only for the key, without fetching the object.
        /// </summary>
        bool Contains(AbEntryKey key);

        /// <summary>
        /// Removes cached objects matching the predicate, all if null
        /// </summary>
        void Clear(Func<AbEntryKey, T, bool> pr = null);
    }

    /// <summary>
    /// Address book entry searcher
    /// </summary>
    public interface IAbEntrySearcher :
        ISearcher<IAbEntryObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Record count passed as top; the default of 0 lets callers omit it.
        /// </summary>
        bool Read(AbEntrySchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(AbEntrySchema sch, IScope scope, Clause q, ReadOption options);

        /// <summary>
        /// Sets cache of the read objects
        /// </summary>
        void SetCache(IAbEntryObjectCache<IAbEntryObject> cache);

        /// <summary>
        /// Sets security context.
        /// </summary>
        void SetSecurity(Security.ISecContext ctx);
    }
}
