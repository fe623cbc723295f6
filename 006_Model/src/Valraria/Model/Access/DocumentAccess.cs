namespace Valraria.Model.Access
{
    using Valraria.Model.Query;

    /// <summary>
    /// Provides interaction with repository (database) at the 
    /// level of document object.
    /// </summary>
    public interface IDocumentAccess : IAccess
    {
        /// <summary>
        /// Returns a new object; note the parameter order is key, schema, scope.
        /// </summary>
        IDocumentObject ReadById(DocumentKey key, DocumentSchema schema, IScope scope);

        /// <summary>
        /// Fills the passed-in object and returns an ErrorCode.
        /// </summary>
        ErrorCode Read(IDocumentObject o, DocumentKey key, IScope scope);

        /// <summary>
        /// Reads default document of the user
        /// </summary>
        IDocumentObject ReadDefault(UidKey uid, DocumentSchema sch, IScope spcope);

        /// <summary>
        /// Returns void, so no success result comes back from this call.
        /// </summary>
        void Create(IDocumentObject o, IScope scope, DocumentAccessOptions options);

        /// <summary>
        /// Returns void, so no success result comes back from this call.
        /// </summary>
        void Update(IDocumentObject o, IScope scope, DocumentAccessOptions options);

        /// <summary>
        /// Returns nothing, so failure is not reported through a result.
        /// </summary>
        void Delete(IDocumentObject o);

        /// <summary>
        /// Takes the given document together with a Clause of criteria.
        /// </summary>
        void Copy(IDocumentObject o, Clause q);
    }

    /// <summary>
    /// Document searcher
    /// </summary>
    public interface IDocumentSearcher :
        ISearcher<IDocumentObject>
    {
        /// <summary>
        /// Gets error code of the access object
        /// </summary>
        ErrorCode LastErrorCode { get; }

        /// <summary>
        /// Record count passed as top, defaulting to 0.
        /// </summary>
        bool Read(DocumentSchema sch, IScope scope, Clause q, int top = 0);

        /// <summary>
        /// Overload taking ReadOption in place of a record count.
        /// </summary>
        bool Read(DocumentSchema sch, IScope scope, Clause q, ReadOption options);
    }
}
