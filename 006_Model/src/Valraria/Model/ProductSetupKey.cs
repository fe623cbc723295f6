/*
 * Hybrid entity key for product setups, with its key name taken from the string table.
 */
using System.Text;
using Valraria.Data;

namespace Valraria.Model
{
    public class ProductSetupKey : MxHybridEntityKey
    {
        public ProductSetupKey(KeySchema schema)
            : base(schema)
        {
        }

        public ProductSetupKey()
        {
        }

        /// <summary>
        /// Copies Value, RecordId, Id and Number from the given key.
        /// </summary>
        public void Assign(ProductSetupKey key)
        {
            Value = key.Value;
            RecordId = key.RecordId;
            Id = key.Id;
            Number = key.Number;
        }

        protected override string KeyName
        {
            get { return StringTable.GetString(8593); }
        }
    }
}
