using Valraria.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

/// <summary>
/// Base class for Udf Access classes that cache, load and save per-field Udf values.
/// </summary>
abstract class UdfCacheBase : AccessFilterBase
{
    /// <summary>
    /// A function that constructs the <see cref="ClientCodeTable"/> object that will be cached.
    /// </summary>
    private Func<ClientCodeTable> udfCreator;

    /// <summary>
    /// Cached instance of the Udf helper.
    /// </summary>
    protected ClientCodeTable crudCache;

    /// <summary>
    /// A dictionary of per-field helper objects. This dictionary is normally empty unless the subclass has 
    /// some operation going: it is loaded with per-column helper object when <see cref="AddField(MxFieldSchema)"/>
    /// is called and then usually needed in the following stage of processing for the Udf read/write operation.
    /// </summary>
    protected Dictionary<int, FieldRowSet> udfEntries;

    /// <summary>
    /// A copy of the data in <see cref="udfEntries"/> dictionary, used on save to work out which
    /// Udf values were added, changed or removed.
    /// </summary>
    protected Dictionary<int, FieldRowSet> udfSnapshot;

    /// <summary>
    /// Get or set a function that creates the <see cref="ClientCodeTable"/> instance. 
    /// </summary>
    public Func<ClientCodeTable> UdfCreator { get { return udfCreator; } set { udfCreator = value; } }

    /// <summary>
    /// Check if the class has any Udf data to save.
    /// </summary>
    public bool HasUdfData { get { return udfEntries != null; } }

    /// <summary>
    /// Initialize the class instance and bind to the DI container.
    /// </summary>
    /// <param name="c">The DI objects holding instances of connection, lookup repositories and other
    /// environment objects</param>
    public UdfCacheBase(IAccessContext c) : base(c) { }

    /// <summary>
    /// Clear all Udf data from the object
    /// </summary>
    public virtual void Clear()
    {
        // Snapshot and entry sets are emptied in place rather than dropped, so the per-field keys
        // survive and HasUdfData keeps its value after Clear.
        ClientCodeTable f = UdfCrud;
        while (true)
        {
            f.Clear();
            if (udfEntries != null)
            {
                foreach (var d in udfEntries)
                {
                    d.Value.Clear();
                }
            }

            // With no snapshot taken yet there is nothing more to empty.
            if (udfSnapshot == null)
                break;

            foreach (var d in udfSnapshot)
            {
                d.Value.Clear();
            }

            break;
        }
    }

    /// <summary>
    /// Copy all udf data from <see cref="udfEntries"/> list to <see cref="udfSnapshot"/> data. 
    /// </summary>
    public virtual void TakeSnapshot()
    {
        // Without tracked fields no snapshot is made, and any earlier snapshot is left as it was.
        if (HasUdfData)
        {
            udfSnapshot = new Dictionary<int, FieldRowSet>();
            foreach (var d in udfEntries)
            {
                // The snapshot holds clones so that later edits to the live entries do not also
                // change the baseline SaveChanges compares against.
                FieldRowSet e = d.Value.Clone();

                udfSnapshot.Add(d.Key, e);
            }
        }
    }

    /// <summary>
    /// Create the <see cref="FieldRowSet"/> object that will handle the Udf updates/changes
    /// of the specified field. If such an object exists, do nothing.
    /// </summary>
    /// <param name="c">The schema of the field to create the object for.</param>
    protected void AddField(MxFieldSchema c)
    {
        // The field code is cast through object, so a code that is not a UdfFieldCode throws
        // InvalidCastException here.
        AddFieldOfType(c, ((UdfFieldCode)(object)c.Code).TypeId);
    }

    /// <summary>
    /// Create the <see cref="FieldRowSet"/> object that will handle the Udf updates/changes
    /// of the specified field. If such an object exists, do nothing.
    /// </summary>
    /// <param name="c">The schema of the field to create the object for.</param>
    /// <param name="d">The Udf type id the object is kept under.</param>
    protected void AddFieldOfType(MxFieldSchema c, int d)
    {
        // The dictionary is created lazily; its first creation is what makes HasUdfData true.
        if (udfEntries == null)
            udfEntries = new Dictionary<int, FieldRowSet>(16) /* should be a nice number */;

        // A second call for the same type id keeps the existing helper and its loaded values, so
        // duplicates are ignored.
        if (udfEntries.ContainsKey(d))
            return;

        udfEntries.Add(d, FieldRowSet.Create(d, c));
    }

    /// <summary>
    /// Makes sure the per-column helper class is properly fed with the data 
    /// and then invoked the general read from the Udf access class.
    /// </summary>
    /// <param name="c">The schema of the field to retrieve the object for.</param>
    /// <param name="d">The <see cref="IScope"/> object that encapsulates the database table
    /// that the field belongs to. Glorified way of saying the field schema context.</param>
    protected SecureRecordBase.ColumnBinding LoadFieldValues(MxFieldSchema c, IScope d, bool e)
    {
        // The field is registered before resolving, so a later LoadEntityValues fills its values.
        AddField(c);
        return UdfCrud.ResolveFieldType(c, d);
    }

    /// <summary>
    /// Load the stored udf values of the entity into the per-field helper objects. 
    /// </summary>
    /// <param name="c">An <see cref="MxEntityKeyBase"/> object to get the identifier and number from - same as it was passed to Save.</param>
    /// <param name="d">Active SQL connection</param>
    /// <param name="e">Active SQL transaction</param>
    /// <returns>Always returns true.</returns>
    protected bool LoadEntityValues(MxEntityKeyBase c, SqlConnection d, SqlTransaction e)
    {
        using (var f = new SqlCommand(null, d, e))
        {
            ClientCodeTable q = UdfCrud;
            SqlCommand r = f;

            q.UseCommand(r);

            string i;
            // With no transaction the query is filtered by entity id and number only. With a
            // transaction it is also restricted to the tracked type ids, which are joined into the
            // query text.
            if (e == null)
            {
                i = string.Format(
                    StringTableLoader.GetString(46419),
                    /*  0 */ UdfCrud.FindOrAddField(StringTableLoader.GetString(36249)).Name,
                    /*  1 */ c.Id,
                    /*  2 */ UdfCrud.FindOrAddField(StringTableLoader.GetString(36259)).Name,
                    /*  3 */ c.Number
                );
            }
            else
            {
                // This branch reads udfEntries directly, so AddField must have been called at
                // least once, or a null dictionary throws.
                string @do = string.Format(
                    StringTableLoader.GetString(46490),
                    /*  0 */ UdfCrud.FindOrAddField(StringTableLoader.GetString(36249)).Name,
                    /*  1 */ c.Id,
                    /*  2 */ UdfCrud.FindOrAddField(StringTableLoader.GetString(36259)).Name,
                    /*  3 */ c.Number,
                    /*  4 */ UdfCrud.FindOrAddField(StringTableLoader.GetString(47860)).Name,
                    /*  5 */ string.Join(StringTableLoader.GetString(29850), udfEntries.Select(x => x.Key))
                );

                i = @do;
            }

            string k = string.Format(
                StringTableLoader.GetString(98911),
                UdfCrud.FindOrAddField(StringTableLoader.GetString(47860)).Name,
                UdfCrud.FindOrAddField(StringTableLoader.GetString(98920)).Name
            );

            // Zero serves as "no current type". Rows are ordered by type id, so the lookup below
            // runs once per run of equal type ids instead of once per row.
            int l = 0 /* the first one */;

            FieldRowSet n = null;

            foreach (var p in UdfCrud.ReadRecords(/* query */i, /* order */k))
            {
                // A type id of zero would never trigger a lookup, leaving n as it was.
                if (l != (int)p.TypeId)
                {
                    l = (int)p.TypeId;
                    // TryGetValue sets n to null for untracked types, so their rows are skipped
                    // until the type changes.
                    udfEntries.TryGetValue(l, out n);
                }

                // add only values of the tracked fields
                if (n != null)
                {
                    n.Entries.Add(p);
                }
            }
        }

        // Callers can rely on true; failures surface as exceptions from the reader.
        return true;
    }

    /// <summary>
    /// Saves all pending Udf updates associated with the per-column helper classes that
    /// were pushed in the update list.
    /// </summary>
    /// <param name="c">SQLTransaction object that drives the commands in the transaction.</param>
    /// <returns>Return false if there were no changes to save.</returns>
    protected bool SaveChanges(SqlTransaction c)
    {
        // Stays false unless at least one of the three change lists is non-null.
        var d = false;
        using (var e = new SqlCommand(null, c.Connection, c))
        {
            UdfCrud.UseCommand(e);

            // split the udf changes into inserts, updates and deletes

            List<ClientCodeTable.ClientCodeRecord> f = null;
            List<ClientCodeTable.ClientCodeRecord> i = null;
            List<ClientCodeTable.ClientCodeRecord> k = null;
            // Any list left null by ComputeChanges means that kind of change is absent, and its
            // command is never built.
            FieldRowSet.ComputeChanges(ref f, ref i, ref k, udfSnapshot, udfEntries);

            // delete the removed udf values
            if (k != null)
            {
                // Deletes run first, then updates, then inserts, all on one command bound to the
                // caller's transaction, so they commit or roll back together.
                UdfCrud.BuildDeleteCommand();

                foreach (var n in k)
                {
                    UdfCrud.DeleteRecord(n);
                }

                d = true;
            }

            // update the changed udf values
            if (i != null)
            {
                UdfCrud.BuildUpdateCommand();

                foreach (var o in i)
                {
                    UdfCrud.UpdateRecord(o);
                }

                d = true;
            }

            if (f != null)
            {
                // The insert pass prepares its command with BuildSelectCommand before calling
                // InsertRecord.
                UdfCrud.BuildSelectCommand();

                foreach (var p in f)
                {
                    UdfCrud.InsertRecord(p);
                }

                d = true;
            }
        }

        return d;
    }

    /// <summary>
    /// Gets the Udf helper object, created on first use and then cached.
    /// </summary>
    internal ClientCodeTable UdfCrud
    {
        get
        {
            ClientCodeTable c = crudCache;
            // The creator is invoked once, on first access. If UdfCreator was never set, this
            // throws NullReferenceException.
            if (c == null)
                crudCache = UdfCreator.Invoke();
            return crudCache;
        }
    }
}
