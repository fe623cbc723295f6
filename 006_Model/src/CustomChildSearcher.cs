/*
 * Runs a filtered read of custom child records and then yields them one by one as model objects.
 * Read keeps the rows, schema and scope in fields, and GetEnumerator uses them later, so rows are
 * only turned into objects as the caller iterates. LastErrorCode is Unknown2 after construction,
 * Unknown while a read runs, and Ok once a read finishes; if the read throws it stays Unknown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

class CustomChildSearcher : CustomChildAccessHandler, ICustomChildSearcher
{
    ErrorCode err;
    protected CustomChildList children;
    protected CustomChildSchema schema;
    protected IScope scope;

    public ErrorCode LastErrorCode { get { return err; } protected set { err = value; } }

    public CustomChildSearcher(AccessContext ctx, Action<ICustomChildSearcher> prepare = null) : base(ctx)
    {
        LastErrorCode = ErrorCode.Unknown2;
        if (prepare != null) { prepare(this); } 
    }

    public bool Read(CustomChildSchema sch, IScope scope, Clause q, int top = 0)
    {
        // A top of 0 is passed straight through as ReadOption.Top.
        return Read(sch, scope, q, new ReadOption(0) { Top = top });
    }

    public bool Read(CustomChildSchema sch, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;

        var conv = new CustomChildQueryHandler(accessContext, dateTimeContext);
        var eval = new CustomChildUdfEvaluator(sch);
        // Finding out which user-defined fields the scope uses happens before the read, so their
        // values can be loaded afterwards.
        eval.Evaluate(scope);

        // With no clause the where string stays empty.
        string t = "";
        if (q != null)
        {
            t = conv.Do(q);
        }
        var whereString = t;
        try
        {
            children = Access.ReadChildList(whereString, options.Top);
        }
        catch (Exception e) { throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sch, e); }
        if (eval.HasUdfs)
        {
            // The extra loads happen only when the scope asks for user-defined fields, and each
            // row is looked up by its CustomId and CustomNumber.
            foreach (CustomChild res in children)
            {
                var pk = res.CustomId.Value;
                var gk = res.CustomNumber.Value;

                this.LoadUdfValues<CustomChild>(res, pk, gk, eval.Udfs.Cast<int>(), (new CustomChild()).Key);
            }
        }
        schema = sch;
        this.scope = scope;

        LastErrorCode = ErrorCode.Ok;
        // True only when at least one row matched.
        return children.Count > 0;
    }

    internal class CustomChildEntry : CustomChildObject
    {
        public CustomChildEntry(CustomChildSchema sch, CustomChildKey key, CustomChild obj) : base(sch)
        {
            this.ApplicationId = obj.ApplicationId.GetStringOrEmpty();
            this.FullAccess = obj.Owner.GetUid();
            this.ReadAccess = obj.ReadAccess.GetUid();

            key.CopyTo(Property<CustomChildKey>("_CustomChildKey"));
        }
    }

    public bool IsPagingSupported()
    {
        return false;
    }

    public string GetNextPageKey(ReadOption options)
    {
        return null;
    }

    public IEnumerator<ICustomChildObject> GetEnumerator()
    {
        if (children != null)
        {
            foreach (CustomChild res in children)
            {
                // A new key object is parsed for each row, and a key that fails to parse throws
                // and ends the enumeration.
                var key = schema["_CustomChildKey"].CreateObject<CustomChildKey>();
                if (!key.TryParse(res.Key))
                {
                    throw new InvalidKeyException();
                }

                CustomChildObject entry = new CustomChildEntry(schema, key, res);
                // Each entry gets its security values from the constructor and its scoped fields
                // here.
                FillFromChild(res, scope, entry);
                yield return entry;
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
