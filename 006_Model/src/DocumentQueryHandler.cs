/*
 * Turns query clauses into data-layer query strings for document objects. Do sends a MutableClause
 * to this class's Build and passes every other clause to the base handler. When a clause has an
 * unsupported operator or no usable value, Build throws ValrariaDataFieldQueryException.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;

internal class DocumentQueryHandler : ValrariaDataQueryHandler<IDocumentObject>
{
    public DocumentQueryHandler(IAccessContext c, IDateTimeContext d) : base(c, d)
    {
    }

    /// <summary>
    /// The type test must come before base.Do, because otherwise mutable clauses would get the base
    /// handling.
    /// </summary>
    public override string Do(Clause o)
    {
        MutableClause mutableClause1 = o as MutableClause;
        if (mutableClause1 != null)
        {
            return this.Build(mutableClause1);
        }
        return base.Do(o);
    }

    protected override string Build(MutableClause o)
    {
        // If LowerItem holds a value, only one operator is allowed. The key value is put into the
        // second template unless the clause is OrRelated and the value parses as an AbEntryKey, in
        // which case the first template is used.
        if (o.LowerItem.HasValue)
        {
            if (o.OP != StringTableLoader.GetString(18245))
                throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, (FieldClause)o);
            if (this.GetKeyValue(o.LowerItem) != null)
            {
                string keyValue = this.GetKeyValue(o.LowerItem);
                if (o.OrRelated && new AbEntryKey().TryParse(keyValue))
                    return string.Format(StringTableLoader.GetString(48960), (object)keyValue);
                return string.Format(StringTableLoader.GetString(32914), (object)keyValue);
            }
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, (FieldClause)o);
        }
        // Otherwise, two operators are allowed, and the entity type is taken from the Anchor key
        // if it has one, or else from the object's key. It is then formatted as an integer
        // together with the mapped operator.
        if (o.OP != StringTableLoader.GetString(18245) && o.OP != StringTableLoader.GetString(18241))
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, (FieldClause)o);
        if (o.LowerItem.Anchor is MxEntityKey && ((MxEntityKey)o.LowerItem.Anchor).HasEntityType)
            return string.Format(StringTableLoader.GetString(48976), (object)this.GetValrariaDataOp(o.OP), (object)(int)((MxEntityKey)o.LowerItem.Anchor).EntityType);
        MxObject mxObject1 = o.LowerItem.Object as MxObject;
        if (mxObject1 != null && mxObject1.GetKey() is MxEntityKey && ((MxEntityKey)mxObject1.GetKey()).HasEntityType)
            return string.Format(StringTableLoader.GetString(48976), (object)this.GetValrariaDataOp(o.OP), (object)(int)((MxEntityKey)mxObject1.GetKey()).EntityType);
        throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, (FieldClause)o);
    }
}
