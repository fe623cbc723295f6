using System;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;


/// <summary>
/// Access layer for notes copied into link rows
/// </summary>
internal class NoteAccess2 : NoteLoader, INoteAccess, IAccess, IDisposable
{
    /// <summary>
    /// The optional callback receives the new instance once the base constructor has finished.
    /// </summary>
    public NoteAccess2( IAccessContext c, Action<INoteAccess> a = null ) : base( c )
    {
        if ( a != null )
            a( this );
    }

    /// <summary>
    /// Copies the values of a note object into the link rows selected by a clause
    /// </summary>
    /// <param name="schema">Note schema</param>
    /// <param name="o">Note object</param>
    /// <param name="scope">Scope of the properties</param>
    /// <param name="q">Clause selecting the link rows</param>
    public void Copy( NoteSchema schema, INoteObject o, IScope scope, Clause q )
    {

        // Does the user have permissions to create records
        if ( this.SecurityHandler == null || !this.SecurityHandler.CanCreate() )
            throw new MxAccessDeniedException( ErrorCode.CreateAccessDenied, o.Schema );

        // The process lock is taken before the transaction and released after it, so only one copy
        // runs at a time on this connection; disposing the transaction without Commit rolls it
        // back.
        using ( new AccessBase.ProcessLock( Connection, GetType().FullName ) )
        using ( var tx = Connection.BeginTransaction() )
        using ( var writer = new NoteRowWriter( schema, CreateNoteStore ) )
        {
            // Read the rows selected by the clause
            writer.LoadRows( tx, q );

            // 
            writer.ApplyValues( o, scope, tx );

            // 
            writer.Save( tx );

            // Commit is reached only when loading, applying and saving all succeed; an exception
            // causes a rollback.
            tx.Commit();
        }
    }

    #region INoteAccess
    public INoteObject ReadById( NoteSchema schema, IScope scope, NoteKey key )
    {
        throw new NotSupportedException();
    }

    public INoteObject ReadDefault( NoteSchema sch, IScope spcope, UidKey uid )
    {
        throw new NotSupportedException();
    }

    public bool Create( INoteObject o, IScope scope )
    {
        throw new NotSupportedException();
    }

    public bool Update( INoteObject o, IScope scope )
    {
        throw new NotSupportedException();
    }

    public void Delete( INoteObject o )
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// This does nothing and always reports Ok.
    /// </summary>
    public ErrorCode Read( INoteObject o, IScope scope, NoteKey key )
    {
        return ErrorCode.Ok;
    }
    #endregion

    private NoteStore CreateNoteStore()
    {
        // This factory is passed to the writer so the store is created lazily with this access's
        // context.
        return new NoteStore( this.Context );
    }
}
