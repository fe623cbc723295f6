using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// Evaluates user-defined fields
/// </summary>
class UserSchemaUdfEvaluator : UdfEvaluator<UserSchema>
{
    /// <summary>
    /// All evaluation comes from UdfEvaluator; only the schema type is fixed here.
    /// </summary>
    public UserSchemaUdfEvaluator(UserSchema ExpSchema) : base(ExpSchema)
    {
    }
}
