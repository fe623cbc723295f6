/*
 * Runs user searches against the data layer and yields the results as user objects. Read turns a
 * clause into query text, loads the matching records and any user-defined field values, and stores
 * the schema and scope. GetEnumerator later uses that schema and scope to build each UserObject.
 * LastErrorCode reports Unknown2 until a Read completes and Ok after it. Paging is not supported.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using User = Valraria.Data.User;

internal class UserAccess2 : UserFieldMapper, IUserSearcher
{
    private ErrorCode lastErrorCode;
    protected UserList userList;
    protected UserSchema userSchema;
    protected IScope scope;

    /// <summary>
    /// The optional callback receives the new instance at the end of construction.
    /// </summary>
    public UserAccess2(AccessContext c, Action<IUserSearcher> d = null) : base(c)
    {
        this.lastErrorCode = ErrorCode.Unknown2;
        d?.Invoke(this);
    }

    public ErrorCode LastErrorCode
    {
        get { return this.lastErrorCode; }
        protected set { this.lastErrorCode = value; }
    }

    public bool Read(UserSchema sch, IScope scope, Clause q, int MaxRecords = 0)
    {
        return this.Read(sch, scope, q, new ReadOption(MaxRecords));
    }

    public bool Read(UserSchema sch, IScope scope, Clause q, ReadOption option)
    {
        // The code is reset first, so a failing read leaves Unknown2. A data-layer failure is
        // rethrown wrapped in DataLayerException.
        this.LastErrorCode = ErrorCode.Unknown2;
        var sql = new UserObjectQueryHandler(this.accessContext, this.dateTimeContext).Do(q);
        var evaluator = new UserSchemaUdfEvaluator(sch);

        evaluator.Evaluate(scope);

        try
        {
            this.userList = this.Access.ReadList(sql);
        }
        catch (Exception e)
        {
            throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sch, e);
        }

        // User-defined field values are loaded for each user only when the scope asked for any.
        // Each load uses a key built from a fixed string-table value.
        if (evaluator.HasUdfs)
        {
            foreach (User i in this.userList)
            {
                var key = sch.CreateObject<UserKey>(k => k.Assign(StringTableLoader.GetString(36020))).Value;
                this.LoadUdfValues(i, i.UserId.Value, 0, evaluator.Udfs.Cast<int>(), key);
            }
        }

        this.userSchema = sch;
        this.scope = scope;
        this.lastErrorCode = ErrorCode.Ok;

        // Returns true only when at least one user matched.
        return this.userList.Count > 0;
    }

    public bool IsPagingSupported()
    {
        return false;
    }

    public string GetNextPageKey(ReadOption options)
    {
        return null;
    }

    public IEnumerator<IUserObject> GetEnumerator()
    {
        // Enumeration is deferred, and it yields nothing before any Read. Each record's key is
        // parsed when that record is reached, so a bad key throws InvalidKeyException partway
        // through enumeration.
        if (this.userList != null)
        {
            foreach (User i in this.userList)
            {
                var key = this.userSchema[StringTableLoader.GetString(16533)].CreateObject<UserKey>();

                if (!key.TryParse(i.Key) == true)
                {
                    throw new InvalidKeyException();
                }

                var user = this.userSchema.CreateObject<UserObject>();
                user.ResetKey(key);

                this.WriteUserFields(i, this.scope, user);
                yield return user;
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
