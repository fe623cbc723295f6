/*
 * Turns query clauses into query text through the base handler, but moves string clauses on one
 * particular schema code out of the text and into CollectedValues. Do returns an empty string for
 * a null clause and null for folder clauses. Value clauses pass each item through
 * ObjectClauseHandler, which adds a string clause for any item that holds that property before the
 * base handling runs. Logical clauses that contain nested logical clauses are rejected.
 * CollectedValues keeps growing across calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class QueryStringBuilder : ValrariaDataQueryHandler<ISchemaObject>
{
    public List<string> CollectedValues = new List<string>();

    public QueryStringBuilder(IAccessContext c, IDateTimeContext d) : base(c, d)
    {
    }

    public override string Do(Clause o)
    {
        if (o == null)
        {
            return "";
        }

        if (o.GetType() == typeof(FolderClause))
        {
            return null;
        }

        return base.Do(o);
    }

    protected override string Build(StringClause o)
    {
        // A string clause on this field code contributes nothing, so null is returned.
        if (FieldCode.Equals(StringTableLoader.GetString(31494), o.Code.ID))
        {
            return null;
        }
        else if (o.Schema.Code.Any(new[] { StringTableLoader.GetString(11303) }))
        {
            var op = o.OP;

            // This operator needs exactly one item. Null items throw QueryNullValue; zero items or
            // two or more throw NotSupportedValue.
            if (op == StringTableLoader.GetString(18245))
            {
                if (o.Items == null)
                {
                    throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o);
                }
                else if (o.Items.Count == 1)
                {
                    CollectedValues.Add(o.LowerItem.Value);
                }
                else
                {
                    throw new ValrariaDataFieldQueryException(ErrorCode.NotSupportedValue, o);
                }
            }
            else if (op == StringTableLoader.GetString(18253))
            {
                if (o.HasValue)
                {
                    CollectedValues.AddRange(o.Items.Select(c => c.Value));
                }
                else
                {
                    throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o);
                }
            }
            else
            {
                throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
            }

            // The values now live in CollectedValues, so the clause adds no query text.
            return "";
        }

        return base.Build(o);
    }

    protected override string Build(ValueClause<ISchemaObject> o)
    {
        if (!o.HasValue)
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o);
        }

        var a = new List<string>();

        // With several items, every item is handled as an IObject; otherwise only LowerItem is
        // handled.
        if (o.HasValues)
        {
            ObjectClauseHandler(o.OP, o.Items.ConvertAll(c => (IObject) c), ref a);
        }
        else
        {
            ObjectClauseHandler(o.OP, o.LowerItem, ref a);
        }

        // No fragments gives null and one fragment is returned as it is. For example, two
        // fragments are joined by Concat with the loaded separator.
        if (a.Count == 0)
        {
            return null;
        }
        else if (a.Count == 1)
        {
            return a[0];
        }

        return Concat(StringTableLoader.GetString(34658), a);
    }

    protected override void ObjectClauseHandler(string op, IObject o, ref List<string> ops)
    {
        if (o.Contains(StringTableLoader.GetString(11303)))
        {
            ops.Add(Build(new StringClause(op, ((IMultiValue) o).Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).Schema,
                ((IMultiValue) o).Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)))));
        }

        base.ObjectClauseHandler(op, o, ref ops);
    }

    protected override string Build(LogicalClause o)
    {
        string l = null;

        // Any stops at the first nested logical clause, so l holds that clause's operator, and the
        // error message names it together with the outer operator.
        if (o.Clauses.Any(c => {
            if (c is LogicalClause)
            {
                l = c.OP;

                return true;
            }

            return false;
        }))
        {
            throw new MxException(string.Format(StringTableLoader.GetString(45731), l, o.OP));
        }

        return base.Build(o);
    }
}
