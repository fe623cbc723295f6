/*
 * Saves, removes and reads SAML2 configuration objects, and each public method throws unless the
 * caller's role is Administrator. Create and Update copy the object's fields into a
 * SamlConfigEntity, save it inside a SqlTransaction and commit. When the options ask for it and
 * the scope allows, they then clear the object and refill it through Read. Delete first confirms
 * that the row loads, then runs a FieldSchemaMapper command on the same transaction. Read builds a
 * search-mode query for one key and applies its first row to the object.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class SamlConfigAccess : SamlConfigMapper, ISAML2ConfigAccess, IAccess, IDisposable
{
    /// <summary>
    /// The optional callback runs after base construction, letting the caller act on the new
    /// instance before it is returned.
    /// </summary>
    public SamlConfigAccess(IAccessContext c, Action<ISAML2ConfigAccess> d = null)
        : base(c)
    {
        if (d != null)
        {
            d(this);
        }
    }

    public void Create(ISAML2Config o, IScope scope, SAML2ConfigAccessOptions option)
    {
        // The null check comes before the role check, so a null object fails with InvalidParameter
        // whatever the caller's role.
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(147261), ErrorCode.InvalidParameter);

        if (!Context.Security.Role.Administrator)
            throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);

        // If anything before Commit throws, disposing the uncommitted transaction rolls it back,
        // so no partial save remains.
        using (SqlTransaction transaction = Connection.BeginTransaction())
        {
            using (SamlConfigEntity entity = new SamlConfigEntity(Context, o.Schema) { Creator = () => new SamlConfigTable(Context) })
            {
                entity.BindFields(o);
                entity.RegisterDefaults(transaction);
                // Runs after RegisterDefaults and before Save, so o receives the entity's values
                // as they stand after the defaults step.
                entity.CopyValuesTo(o);
                entity.Save(transaction, null);
                transaction.Commit();
                // The key is copied only after Commit, so o gets no new key when the save fails.
                o.Key.Assign(entity.Key);
            }
        }

        // Read-after-save needs a non-null option with ReadAfterSave set and a scope for which
        // HasLessOrAll on the key field is false; o is cleared before Read refills it.
        if (option != null && option.ReadAfterSave && !Scope.HasLessOrAll(scope, new String[] { StringTableLoader.GetString(16879) }))
        {
            SAML2ConfigKey key = o.Schema[StringTableLoader.GetString(16879)].CreateObject<SAML2ConfigKey>(k => k.Assign(o.Key));
            o.Clear();
            Read(o, key, scope);
        }
    }

    public void Update(ISAML2Config o, IScope scope, SAML2ConfigAccessOptions option)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(147261), ErrorCode.InvalidParameter);

        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, (String)null);

        if (!Context.Security.Role.Administrator)
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

        using (SqlTransaction transaction = Connection.BeginTransaction())
        {
            using (SamlConfigEntity entity = new SamlConfigEntity(Context, o.Schema) { Creator = () => new SamlConfigTable(Context) })
            {
                entity.BindFields(o);

                // If Load finds nothing, nothing is saved and no error is raised; the transaction
                // rolls back on dispose and the read-after-save below still runs.
                if (entity.Load(transaction.Connection, transaction, o.Key, new ReadOption(1)))
                {
                    SamlConfigEntity original = new SamlConfigEntity(Context, o.Schema);
                    entity.MergeInto(original);
                    entity.CopyValuesTo(o);
                    // Save receives the merged copy as its second argument, where Create passes
                    // null.
                    entity.Save(transaction, original);
                    transaction.Commit();
                }
            }
        }

        if (option != null && option.ReadAfterSave && !Scope.HasLessOrAll(scope, new String[] { StringTableLoader.GetString(16879) }))
        {
            SAML2ConfigKey key = o.Schema[StringTableLoader.GetString(16879)].CreateObject<SAML2ConfigKey>(k => k.Assign(o.Key));
            o.Clear();
            Read(o, key, scope);
        }
    }

    public void Delete(ISAML2Config o)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(147261), ErrorCode.InvalidParameter);

        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, (String)null);

        if (!Context.Security.Role.Administrator)
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);

        using (SqlTransaction transaction = Connection.BeginTransaction())
        {
            // The method-group creator builds the same SamlConfigTable as the lambdas in Create
            // and Update.
            using (SamlConfigEntity entity = new SamlConfigEntity(Context, o.Schema) { Creator = CreateSamlConfigTable })
            {
                entity.EnsureData();

                // A missing row throws ObjectNotFoundException before any command runs; the entity
                // is disposed before the command is built.
                if (!entity.Load(transaction.Connection, transaction, o.Key, new ReadOption(1)))
                    throw new ObjectNotFoundException(o.Schema);
            }

            // SqlClient requires a command on a connection with a pending local transaction to
            // carry that transaction, hence the transaction argument.
            using (SqlCommand command = new SqlCommand("", transaction.Connection, transaction))
            {
                StringBuilder sb = new StringBuilder(1024);
                FieldSchemaMapper mapper = new FieldSchemaMapper(Context, command, StringTableLoader.GetString(65757));

                mapper.AppendAlias(sb);
                mapper.AppendTableHeader(sb);
                mapper.AppendBlock2(sb, mapper.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));

                command.CommandText = sb.ToString();
                command.ExecuteNonQuery();
                transaction.Commit();
            }
        }
    }

    public ErrorCode Read(ISAML2Config o, SAML2ConfigKey key, IScope scope)
    {
        if (!Context.Security.Role.Administrator)
            throw new MxAccessDeniedException(ErrorCode.ReadAccessDenied, o.Schema);

        using (SqlCommand command = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);
            // The initializer sets SearchMode to true before OnBeforeBuild runs, the reverse of
            // what SamlConfigTable's constructor does.
            FieldSchemaMapper mapper = new FieldSchemaMapper(Context, command, StringTableLoader.GetString(65757)) { SearchMode = true };
            mapper.OnBeforeBuild(true);

            // The result goes into the inherited bindings field, replacing whatever an earlier
            // Read left there.
            bindings = mapper.BuildMultiValueProperties(o.Schema, scope);

            String where = mapper.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));

            mapper.AppendSelect(sb);
            mapper.AppendTableHeader(sb);
            mapper.AppendBlock2(sb, where);

            command.CommandText = sb.ToString();

            using (SqlDataReader reader = command.ExecuteReader())
            {
                // Only the first row is applied; if none comes back o is left as it was and Ok is
                // still returned.
                if (reader.HasRows && reader.Read())
                {
                    ApplyFields(i => reader[i], scope, o);
                }
            }
        }

        return ErrorCode.Ok;
    }

    private SamlConfigTable CreateSamlConfigTable()
    {
        return new SamlConfigTable(Context);
    }
}
