/*
 * Turns query clauses over schema objects into LINQ expression predicates, and checks any folder
 * criteria against the stored folder definitions. GetFilter splits a schema clause into an AND of
 * per-scope clauses, plus a field-name clause, and hands them to the base filter. The base filter
 * dispatches each clause to the Create...Expression overrides here. Folders are looked up by name
 * or by id for the client type derived from EntityType, and an unknown folder raises
 * MxInvalidFolderException. Folder predicates compare the Id of the Key of the object's Folder
 * result with a constant built from the resolved key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Linq.Expressions;
using System.Reflection;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;


class UdfFolderFilter : ExpressionFilter<SchemaObject> {
    /// <summary>
    /// The entity type name, converted by Misc.Entity2ClientType into the integer client type that
    /// scopes every folder lookup.
    /// </summary>
    private readonly String EntityType;
    /// <summary>
    /// Source of folder definitions; a null result from ReadFolderByName or ReadFolderById is
    /// treated as an unknown folder.
    /// </summary>
    protected IUdfDefinitionAccess udfDefinitions;
    /// <summary>
    /// Passed to each StringSchema and MxInt32KeySchema that this filter constructs.
    /// </summary>
    readonly IAccessContext _context;

    public UdfFolderFilter(String et, IUdfDefinitionAccess obj, IAccessContext context) {
        EntityType = et;
        udfDefinitions = obj;
        _context = context;
    }
    /// <summary>
    /// For a SchemaClause, builds one sub-clause for each recognised scope in the item's GetScope
    /// list, plus a FieldName clause when the item's field schema has a name; all sub-clauses share
    /// the incoming operator. Other clause types go straight to the base filter.
    /// </summary>
    protected override Expression<Func<SchemaObject, bool>> GetFilter(Clause ops)
    {
        SchemaClause schemaClause = ops as SchemaClause;
        if (schemaClause != null)
        {
            LogicalClause ld = new LogicalClause(Conjunction.And);
            ISchemaObject item = ((SchemaClause)ops).LowerItem;
            // Scopes other than ExpressionScope and FolderScope add no clause.
            foreach (string scope in item.GetScope())
            {
                if (scope == MetadataProgram.Schema.ExpressionScope)
                {
                    ld.Clauses.Add(new StringClause(ops.OP, new StringSchema(_context, ((IMultiValue)item).Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(MetadataProgram.Schema.ExpressionScope).Schema.Code), (IEnumerable<string>)((IMultiValue)item).Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(MetadataProgram.Schema.ExpressionScope)));
                }

                else if (scope == MetadataProgram.Schema.FolderScope)
                {
                    ld.Clauses.Add(new FolderClause(ops.OP, ((IMultiValue)item).Property<IFolderObject>(MetadataProgram.Schema.FolderScope).Schema, ((IMultiValue)item).Property<IFolderObject>(MetadataProgram.Schema.FolderScope)));
                }
            }

            if (item.FieldSchema != null) {
                if (!string.IsNullOrEmpty(item.FieldSchema.Name)) {
                    ld.Clauses.Add(new StringClause(ops.OP, new StringSchema(_context, new FieldCode("FieldName")), item.FieldSchema.Name));
                }
            }

            // Two or more clauses are combined with AND, while a single clause is filtered alone
            // rather than wrapped. For example, a folder scope with an unnamed field schema yields
            // just one FolderClause.
            if (ld.Clauses.Count > 1)
                return base.GetFilter(ld);
            if (ld.Clauses.Count > 0)
                return base.GetFilter(ld.Clauses[0]);

            // Reached when no scope matched and there is no field name, so nothing is left to
            // filter on.
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, schemaClause);
        }
        return base.GetFilter(ops);
    }
    /// <summary>
    /// Creates a filter expression matching the folder given in the clause
    /// </summary>
    /// <param name="ops">The operations to perform</param>
    /// <returns>A filter expression object</returns>
    protected override Expression<Func<SchemaObject, bool>> CreateFolderExpression(FolderClause ops) {
        // The clause's schema code ID becomes the alias passed to SchemaObject.Folder, so the
        // predicate reads obj.Folder<IFolderObject>(alias).Key.Id == idValue.
        string fldAlias = ops.Schema.Code.ID;

        var method = typeof( SchemaObject ).GetMethod( "Folder" ).MakeGenericMethod( typeof( IFolderObject ) );
        var mbrId = Expression.PropertyOrField( Expression.PropertyOrField( Expression.Call( parameterExpression, method, Expression.Constant( fldAlias ) ),"Key"),"Id" );

        string idValue;
        // A folder name, when present, takes precedence over the item's own key.
        if (ops.LowerItem.Contains(MetadataProgram.Schema.FolderNameProperty)) {
            string folderName = ((IMultiValue)ops.LowerItem).Property<IStringValue>(MetadataProgram.Schema.FolderNameProperty).Value;
            // A null name compares the key Id against a null constant.
            if (folderName == null) 
                idValue = null;

            else if (folderName == String.Empty) {
                // An empty name maps to the key assigned 0, with no lookup.
                idValue = ops.Schema["Key"].CreateObject<FolderKey>(fld => fld.Assign(0)).Value;
            }
            else {
                UdfDefinitionRecord fldMethod = udfDefinitions.ReadFolderByName((int)Misc.Entity2ClientType(EntityType), folderName);
                if (fldMethod == null) {
                    throw new MxInvalidFolderException(folderName, "Criteria specifies invalid Folder name");

                }
                idValue = ops.Schema["Key"].CreateObject<FolderKey>(fld => fld.Assign(fldMethod.TypeId)).Value;
            }
        } else {
            // The existence check is skipped for Id 0, the same value the empty-name case assigns,
            // so that key passes through unchanged.
            FolderKey folderKey = ops.LowerItem.GetKey() as FolderKey;
            // Check if the folder id exists. If not throw the error else continue the normal process.
            if (folderKey.Id != 0 && udfDefinitions.ReadFolderById((int)Misc.Entity2ClientType(EntityType), folderKey.Id) == null) {
                throw new MxInvalidFolderException(folderKey.Value, "Criteria specifies invalid Folder name");
            }
            idValue = folderKey.Value;
        }
        ConstantExpression iptExp = Expression.Constant(idValue);
        return Expression.Lambda<Func<SchemaObject, bool>>(Expression.Equal(mbrId, iptExp), parameterExpression);
    }
    /// <summary>
    /// Dispatches on the clause's field code ID, compared caselessly, in this order: folder name,
    /// ID alias, expression scope, folder scope, and anything else goes to the base.
    /// </summary>
    protected override Expression<Func<SchemaObject, bool>> CreateStringExpression(StringClause ops)
    {
        var idCase = ModelHelpers.CaselessSysEqual(ops.Schema.Code.ID, MetadataProgram.Schema.FolderNameProperty);
        if (idCase)
        {
            // The name becomes a FolderKey clause so that CreateIdKeyExpression does the matching:
            // null gives a default FolderKey, empty gives FolderKey.Root, and any other name must
            // resolve or throw.
            string folderName = ops.Value;
            MxInt32KeyClause keyClause;
            if (folderName == null)
            {
                keyClause = new MxInt32KeyClause(ops.OP, new MxInt32KeySchema(_context, new FieldCode("FolderKey"), null), new FolderKey());
            }
            else if (ops.Value == String.Empty)
            {
                keyClause = new MxInt32KeyClause(ops.OP, new MxInt32KeySchema(_context, new FieldCode("FolderKey"), null), FolderKey.Root);
            }
            else
            {
                UdfDefinitionRecord fldMethod = udfDefinitions.ReadFolderByName((int)Misc.Entity2ClientType(EntityType), ops.Value);
                if (fldMethod == null) {
                    throw new MxInvalidFolderException(ops.Value, "Criteria specifies invalid Folder name");
                }
                keyClause = new MxInt32KeyClause(ops.OP, new MxInt32KeySchema(_context, new FieldCode("FolderKey"), null), new FolderKey(fldMethod.TypeId));
            }
            return CreateIdKeyExpression(keyClause);
        }

        if (ModelHelpers.CaselessSysEqual(ops.Schema.Code.ID, FieldCode.IDAlias))
        {
            return CreateEqualityExpression(ops);
        }
        if (ModelHelpers.CaselessSysEqual(ops.Schema.Code.ID, MetadataProgram.Schema.ExpressionScope))
        {
            // The expression scope produces no predicate here.
            return null;
        }
        if (ModelHelpers.CaselessSysEqual(ops.Schema.Code.ID, MetadataProgram.Schema.FolderScope))
        {
            return CreateAnyFolderExpression(ops);
        }
        return base.CreateStringExpression(ops);
    }
    protected Expression<Func<SchemaObject, bool>> CreateEqualityExpression(StringClause ops)
    {
        // Reads the FieldSchema member whose name is the clause's code ID and compares it with the
        // clause value.
        MemberExpression mbrNam = Expression.PropertyOrField(Expression.PropertyOrField(parameterExpression, "FieldSchema" ), ops.Schema.Code.ID );
        ConstantExpression iptExp1 = Expression.Constant(ops.Value);
        return Expression.Lambda<Func<SchemaObject, bool>>(Expression.Equal(mbrNam, iptExp1), parameterExpression);
    }
    protected Expression<Func<SchemaObject, bool>> CreateAnyFolderExpression(StringClause ops)
    {
        // True when the field has aliases and a non-empty lower value matches one of them
        // caselessly, or when there are no aliases and the value is null or empty. A non-empty
        // value against null aliases gives false, and so does an empty value against an alias
        // list.
        return n => n.FieldSchema.Code.Alias != null && !String.IsNullOrEmpty(ops.LowerValue)
            ? n.FieldSchema.Code.Alias.Any(name => ModelHelpers.CaselessSysEqual(name, ops.LowerValue))
            : n.FieldSchema.Code.Alias == null && String.IsNullOrEmpty(ops.LowerValue);
    }
    /// <summary>
    /// Validates the key as CreateFolderExpression does, but reads the folder under the FolderScope
    /// alias rather than the clause's code ID.
    /// </summary>
    protected override Expression<Func<SchemaObject, bool>> CreateIdKeyExpression(MxInt32KeyClause ops)
    {
        // LowerItem is expected to be a FolderKey, as in the key clauses built by
        // CreateStringExpression.
        FolderKey folderKey = ops.LowerItem as FolderKey;
        // Check if the folder id exists. If not throw the error else continue the normal process.
        if (folderKey.Id != 0 && udfDefinitions.ReadFolderById((int)Misc.Entity2ClientType(EntityType), folderKey.Id) == null) {
            throw new MxInvalidFolderException(folderKey.Value, "Criteria specifies invalid Folder name");
        }

        MethodInfo method = typeof( SchemaObject ).GetMethod( "Folder" ).MakeGenericMethod( typeof( IFolderObject ) );
        var mbrId = Expression.PropertyOrField( Expression.PropertyOrField( Expression.Call( parameterExpression, method, Expression.Constant( MetadataProgram.Schema.FolderScope ) ),"Key"),"Id" );
        ConstantExpression iptExp = Expression.Constant(folderKey.Value);
        return Expression.Lambda<Func<SchemaObject, bool>>(Expression.Equal(mbrId, iptExp), parameterExpression);
    }
}
