/*
 * Turns a JSON query into a clause stored in a criteria object. Deserialize reuses or creates the
 * target, then TransformJson picks a clause transformer from the entity schema held by the
 * criteria schema and lets it parse the token.
 */
using System;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
  public class MxCriteriaTransformer : MxValueTransformer
  {
    public MxCriteriaSchema Schema { get; protected set; }

    public MxCriteriaTransformer(MxCriteriaSchema sch)
    { Schema = sch; }

    public override bool Deserialize(string code, JToken from, ref MxObject to)
    {
      MxCriteria obj;
      if (to != null)
      {
        if ((obj = to as MxCriteria) == null)
          throw new MxException("ERROR: invalid cast MxCriteriaTransformer::Deserialize");
      }
      else
        to = obj = Schema.CreateObject() as MxCriteria;
      return TransformJson(code, from, ref obj);
    }

    public override bool Serialize(Scope scope, MxObject from, ref JToken to)
    {
      MxCriteria obj;
      if ((obj = from as MxCriteria) == null)
        throw new MxException("ERROR: invalid cast MxCriteriaTransformer::Serialize");
      return TransformValue(scope, obj, ref to);
    }

    public bool TransformJson(string code, JToken from, ref MxCriteria to)
    {
      var result = true;
      // Only AbEntry, Opportunity and Case schemas get a clause transformer; any other schema type
      // makes CreateClauseTransformer throw.
      var tfm = CreateClauseTransformer(Schema.Schema);
      if (tfm != null)
      {
        Clause cls = null;
        // A clause that fails to parse clears the stored value, yet the method still returns true.
        if (tfm.Deserialize(from, ref cls))
          to.Value = cls;
        else
          to.Clear();
      }
      else
        result = false;
      return result;
    }

    public bool TransformValue(Scope scope, MxCriteria from, ref JToken to)
    {
      throw new NotImplementedException("ToDo");
    }

    /// <summary>
    /// Each branch casts to the schema type it just tested, so every is check and its cast must
    /// stay paired when an entity type is added.
    /// </summary>
    protected ClauseTransformer CreateClauseTransformer(MxSchema sch)
    {
      ClauseTransformer tfm;
      if (sch is AbEntrySchema)
        tfm = new AbEntryClauseTransformer((AbEntrySchema) sch);
      else if (sch is OpportunitySchema)
        tfm = new OpportunityClauseTransformer((OpportunitySchema) sch);
      else if (sch is CaseSchema)
        tfm = new CaseClauseTransformer((CaseSchema) sch);
      else
        throw new MxException("ERROR: internal error MxCriteriaTransformer::CreateClauseTransformer({0})", sch.GetType().Name);
      return tfm;
    }
  }
}
