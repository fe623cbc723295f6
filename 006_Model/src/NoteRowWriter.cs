/*
 * Copies property values from a note object into rows read through a NoteStore and inserts those
 * rows again, all within a caller's transaction. The expected order is LoadRows to fill the
 * in-memory list, ApplyValues to write into each listed row, then Save. Each database step binds
 * the store to a new SqlCommand on the transaction's connection, and one lazily created store is
 * shared across all steps.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Query;

internal class NoteRowWriter : MxDisposable
{
    private NoteSchema _SchemaValue;
    protected NoteStore noteCrud;
    protected Func<NoteStore> noteCrudFactory;

    public NoteSchema Schema
    {
        get { return _SchemaValue; }
        protected set { _SchemaValue = value; }
    }
    /// <summary>
    /// Nothing clears this list, so calling LoadRows twice lists the same rows twice.
    /// </summary>
    protected List<NoteStore.Record2> rows = new List<NoteStore.Record2>();

    public NoteRowWriter( NoteSchema sch, Func<NoteStore> c )
    {
        Schema = sch;
        noteCrudFactory = c;
    }


    /// <summary>
    /// Reads the rows selected by the clause
    /// </summary>
    /// <returns>Always true</returns>
    public bool LoadRows( SqlTransaction tx, Clause q )
    {
        using ( var cmd = new SqlCommand( "", tx.Connection, tx ) )
        {
            NoteCrud.UseCommand( cmd );

            // The records are enumerated fully here, while cmd is still alive.
            foreach ( var item in NoteCrud.EnumerateRecords( q ) )
            {
                this.rows.Add( item );
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the value of each property of the note object into every loaded row.
    /// </summary>
    /// <returns>Always true</returns>
    public bool ApplyValues( INoteObject o, IScope scope, SqlTransaction tx )
    {
        // Properties are built once from schema and scope and reused for every row; with no loaded
        // rows nothing is written.
        var properties = NoteCrud.BuildMultiValueProperties( Schema, scope );
        foreach ( var item in this.rows )
        {
            var row = item;
            // Writes a value into slot i of the current row.
            Action<int, object> setValue = ( i, v ) => { row[i] = v; };
            foreach ( var p in properties )
            {
                // The cast throws InvalidCastException when o is not an IMultiValue.
                p.WriteFrom( setValue, ( (IMultiValue) o ).Property<IValue>( p.ID ) );
            }
        }
        return true;
    }

    /// <summary>
    /// Saves the loaded rows
    /// </summary>
    /// <returns>Always true</returns>
    public bool Save( SqlTransaction tx )
    {
        SaveRows( tx );
        return true;
    }

    public void SaveRows( SqlTransaction tx )
    {
        using ( var cmd = new SqlCommand( "", tx.Connection, tx ) )
        {
            NoteCrud.UseCommand( cmd );
            // Runs once before the loop; each row then goes to InsertRecord with the same
            // transaction.
            NoteCrud.BuildSelectCommand();
            foreach ( var item in rows )
            {
                NoteCrud.InsertRecord( item, tx );
            }
        }
    }

    public NoteStore NoteCrud
    {
        get
        {
            // The factory runs only on first access; later calls reuse the same store.
            if ( noteCrud == null )
                noteCrud = noteCrudFactory();
            return noteCrud;
        }
    }
}
