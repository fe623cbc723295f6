/*
 * Binary value tied to the BinarySchema that created it; the constructor stores the schema, which
 * only subclasses may reassign.
 */
namespace Valraria.Model
{
    public class BinaryField : BinaryValue, IBinaryField
    {
        #region Properties

        public BinarySchema Schema { get; protected set; }

        #endregion //propeties

        #region Constructors

        public BinaryField( BinarySchema sch )
            : base()
        {
            Schema = sch;
        }

        #endregion //constructors
    }
}
