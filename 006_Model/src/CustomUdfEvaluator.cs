/*
 * Evaluator over CustomSchema that only passes its schema to UdfEvaluator.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;

internal class CustomUdfEvaluator : UdfEvaluator<CustomSchema>
{
    public CustomUdfEvaluator(CustomSchema c)
      : base(c)
    {
    }
}
