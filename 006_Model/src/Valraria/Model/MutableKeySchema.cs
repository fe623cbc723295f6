/*
 * Sets up a MutableSchema under Constants.KAPPA; its four queryable codes and two allowed target
 * codes are fixed by the constructor.
 */
namespace Valraria.Model
{
    public class MutableKeySchema : MutableSchema
    {
        public MutableKeySchema(IAccessContext ctx, FieldCode code) : base(Constants.KAPPA, ctx, code)
        {
            Queryable = new string[]
            {
                Constants.MX,
                Constants.MA,
                Constants.CRX_KEY_NAME,
                Constants.CRX_KEY_FULL_NAME
            };
            AllowedTargets = new string[] { Constants.XFLW, Constants.XVCU };
        }
    }
}
