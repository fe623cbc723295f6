/*
 * Runs an activity visibility search in two stages. Read builds a SELECT with
 * ActivityVisibilitySqlBuilder, which filters rows only by its fixed current-user and fixed
 * conditions, and loads each returned row into an object. The caller's clause is then applied in
 * memory by ActivityVisibilityEvaluator. The kept objects stay in visibleObjects, which the
 * enumerator walks, so enumeration shows the result of the last Read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class ActivityVisibilitySearcher : AccessBase, IActivityVisibilitySearcher
{
    public ErrorCode LastErrorCode { get; protected set; }
    protected List<SecureRecordBase.ColumnBinding> fields;
    protected ActivityVisibilitySchema visibilitySchema;
    protected IScope scope;
    protected List<ActivityVisibilityObject> visibleObjects = new List<ActivityVisibilityObject>();

    public ActivityVisibilitySearcher(IAccessContext c, Action<IActivityVisibilitySearcher> setup = null) : base(c)
    {
        if (setup != null)
            setup(this);
        // This runs after setup, so any error code that setup sets is replaced with Unknown2.
        LastErrorCode = ErrorCode.Unknown2;
    }

    public bool Read(ActivityVisibilitySchema schema, IScope scope, Clause q, ReadOption options)
    {
        //Query all field values from the object table into memory and
        //then evaluate the access logic expressions.
        //In some cases, this is more efficient than building a complicated
        //SQL statement.  In some cases, it's less.
        LastErrorCode = ErrorCode.Unknown;
        // Each Read drops the previous result before it queries, so an earlier enumeration's data
        // is gone even if this read fails.
        visibleObjects.Clear();
        visibilitySchema = schema;
        this.scope = scope;
        var results = new List<ActivityVisibilityObject>();
        using (SqlCommand Command = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);
            var command = new ActivityVisibilitySqlBuilder(Context, Command, StringTableLoader.GetString(59998)) { SearchMode = true };
            // The bindings are built from the schema before the SQL text is assembled and are then
            // used to read each row.
            fields = command.BuildMultiValueProperties(schema, scope);
            // A null clause is passed here, so q never reaches the SQL text.
            var condition = command.ToSqlWithOption(null, options);
            command.AppendSelect(sb);
            command.AppendTableHeader(sb);
            command.AppendBlock2(sb, condition);
            Command.CommandText = sb.ToString();

            using (SqlDataReader set = Command.ExecuteReader())
            {
                while (set.Read())
                {
                    var instance = schema.CreateObject<ActivityVisibilityObject>();
                    foreach (SecureRecordBase.ColumnBinding term in fields)
                    {
                        // Each binding reads its column or columns from the current row by index
                        // into the property with its ID.
                        term.ReadInto(i => set[i], instance[term.ID]);
                    }
                    results.Add(instance);
                }
            }
        }

        var evaluator = new ActivityVisibilityEvaluator(Context);
        // With no clause every loaded row counts as visible.
        if (q != null)
            visibleObjects.AddRange(results.Where(c => evaluator.Evaluate(q, c)));
        else
            visibleObjects.AddRange(results);
        LastErrorCode = ErrorCode.Ok;
        // False means nothing was kept, even after a successful read; LastErrorCode is Ok in that
        // case, while an exception thrown earlier leaves it at Unknown.
        return visibleObjects.Count > 0;
    }

    public System.Collections.Generic.IEnumerator<IActivityVisibilityObject> GetEnumerator()
    {
        return (IEnumerator<IActivityVisibilityObject>)visibleObjects.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    public void SetSecurity(ISecContext ctx)
    {
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
