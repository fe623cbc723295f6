using System;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal partial class TaskWriter : TaskRecordBase, ITaskAccess
{
    public TaskWriter(IAccessContext c, Action<ITaskAccess>? action = null) : base(c)
    {

    }

    public bool Update(ITaskObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException("Object", ErrorCode.InvalidParameter);
        if (!o.Key.HasValue == true)
            throw new InvalidKeyException((MxFieldSchema)o.Schema, (string)null);

        object[]? arr = null;
        // The process lock is taken before the transaction begins, so concurrent updates through
        // this writer type are serialised for the whole read-modify-write.
        using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
        using (var tr = Connection.BeginTransaction())
        using (var cmd = new SqlCommand("", Connection, tr))
        {
            var values = new StringBuilder(1024);
            var loader = new SqlQueryTranslator(Context, cmd, StringTableLoader.GetString(17144));

            object[]? changed = null;
            // The lambda captures the variable, not the array, so it writes into whatever changed
            // refers to when field writers call it.
            var setter = new Action<int, object>((c, d) => { changed![c] = d; } );

            changed = (object[])(arr!.Clone());

            foreach (var id in scope.GetScope())
            {
                var schema = this.Schema[id];
                if (schema == null)
                    throw new InvalidOperationException(StringTableLoader.GetString(9074));

                var m = loader.ResolveFieldType(schema, scope.GetPropertyScope(id));
                m?.WriteFrom(setter, (IValue)o);
                
            }

            // The update is restricted to the single row whose Id matches the object's key.
            var filter = loader.ToSql(new MxInt32KeyClause("Id", (KeySchema)this.Schema["Id"], (MxInt32KeyBase)o.Key));

            // Only columns whose value differs between arr and changed are emitted in the SET
            // list.
            loader.TryAppendChangedColumns(values, arr, changed, null);
            loader.AppendBlock2(values, filter);

            cmd.CommandText = values.ToString();
            cmd.ExecuteNonQuery();
            // Commit runs only after ExecuteNonQuery succeeds. An exception leaves the transaction
            // uncommitted, and disposing it rolls the transaction back.
            tr.Commit();
        }

        return true;
    }

    public void Delete(ITaskObject o)
    {
    }
}
