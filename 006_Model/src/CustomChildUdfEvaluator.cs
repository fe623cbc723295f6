/*
 * Adds nothing to UdfEvaluator except fixing the schema type to CustomChildSchema.
 */
using Valraria.Model;
using Valraria.Model.Access;

internal class CustomChildUdfEvaluator : UdfEvaluator<CustomChildSchema>
{
    public CustomChildUdfEvaluator(CustomChildSchema schema) : base(schema)
    {
    }
}
