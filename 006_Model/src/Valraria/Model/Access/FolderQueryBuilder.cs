/*
 * Turns query clauses into data-query text for folder objects, with special handling for
 * marketing-list and company-address-ID fields. A marketing-list string clause with IN emits no
 * text; its values go into ItemValues for other code to read. A company-address-ID key clause
 * supports only IN and emits a single comparison built from its first value. A logical clause is
 * accepted only when it has two parts, one of them a marketing-list clause, and its text is then
 * the other part's text alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Common;

using BridaTix;

namespace Valraria.Model.Access
{
  internal class FolderQueryBuilder : ValrariaDataQueryHandler<IFolderObject>
  {
        public List<string> ItemValues = new List<string>();

        public FolderQueryBuilder(IAccessContext c, IDateTimeContext d) : base(c, d)
        {
        }

        protected override string Build(StringClause obj)
        {
            // Clauses whose schema code Any does not match to "MarketingList" go to the base
            // builder unchanged.
            if ( !obj.Schema.Code.Any(new string[] { "MarketingList" }) )
            {
                return base.Build(obj);
            }

            if ( obj.OP == Clause.IN )
            {
                // An IN clause must have a value and a lower item; otherwise it is rejected as
                // null. Clauses with any other operator fall through and contribute nothing.
                if ( !obj.HasValue )
                {
                    throw new DefaultNullValueException(obj);
                }
                else if ( obj.LowerItem.HasValue )
                {
                    ItemValues.AddRange(obj.Items.Select(i => i.Value));
                }
                else
                {
                    throw new DefaultNullValueException(obj);
                }
            }

            // An empty string leaves the clause out of the query text, since its values travel
            // through ItemValues.
            return "";

        }

    protected override string Build(MxInt32KeyClause obj)
    {
      // The operator is checked against the schema's queryable set before the field test, so the
      // base builder also never sees an operator outside that set.
      if(!Enumerable.Contains(obj.Schema.Queryable, obj.OP))
      {
          throw new DefaultQueryOperatorException(obj);
      }

      if ( !obj.Schema.Code.Any(new string[] { "CompanyAddress_ID" }) )
      {
          return base.Build(obj);
      }

      if(!obj.HasValue || obj.Items.Exists(i => !i.HasValue))
      {
        throw new DefaultNullValueException(obj);
      }
      else
      {
        switch(obj.OP)
        {
          case Clause.IN:
          {
            // Only the lower item is written, so an IN with values 42 and 7 becomes the data
            // operator, the code's MaxID and then 42.
            return String.Format("{0} {1} {2}", GetValrariaDataOp(obj), obj.Schema.Code.MaxID, obj.LowerItem.Value);
          }

          default:    {
            throw new DefaultQueryOperatorException(obj);
          }
        }
      }
    }

    protected override string Build(LogicalClause obj)
    {
      int num = obj.Clauses.Count;
      switch(num)
      {
        case 2:
        {
          // The marketing-list part is built first so that ItemValues is filled before the other
          // part is turned into text; the logical operator itself is not written to the result.
          if(obj.Clauses.Exists((i) => { return ((i as StringClause != null) && ((StringClause)i).Schema.Code.Any(new string[] {"MarketingList"})); }))
          {
            Do(obj.Clauses.Find((i) => { return ((i as StringClause != null) && ((StringClause)i).Schema.Code.Any(new string[] {"MarketingList"})); }));
            return Do(obj.Clauses.Find((i) => { return !((i as StringClause != null) && ((StringClause)i).Schema.Code.Any(new string[] {"MarketingList"})); }) );
          }
        }
        break;
      }

      // Logical clauses with any other number of parts, or with two parts and no marketing-list
      // clause, are rejected.
      throw new DefaultQueryOperatorException(obj.OP);
    }

  }
}
