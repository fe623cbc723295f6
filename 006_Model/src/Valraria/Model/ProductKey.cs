/*
 * Hybrid entity key for products whose key name is "ProductID".
 */
namespace Valraria.Model
{
    public class ProductKey : MxHybridEntityKey
    {
        public ProductKey(KeySchema schema) : base(schema)
        {
        }

        public ProductKey() : base()
        {
        }

        /// <summary>
        /// Copies Value, Id, Number and RecordId from another key; a null key throws
        /// NullReferenceException.
        /// </summary>
        public void Assign(ProductKey key)
        {
            Value = key.Value;
            Id = key.Id;
            Number = key.Number;
            RecordId = key.RecordId;
        }

        protected override string KeyName
        {
            get { return "ProductID"; }
        }
    }
}
