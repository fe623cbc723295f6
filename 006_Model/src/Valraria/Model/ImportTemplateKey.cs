/*
 * Builds and reads import template keys. Assign(int) stores in Value the encoded text of
 * _SKeyName, a dot and the id. TryParse accepts an encoded string only when it decodes to exactly
 * two tokens and the first matches _SKeyName.
 */
using System;

namespace Valraria.Model
{
	public class ImportTemplateKey : MxInt32KeyBase
	{
        /// <summary>Name written before the id of an encoded import template key.</summary>
        private const string _SKeyName = "ImportTemplate";
        public ImportTemplateKey() : base(EntityType.ImportTemplate) { }
        public ImportTemplateKey(KeySchema schema) : base(schema, EntityType.ImportTemplate) {}
        /// <summary>
        /// Copies both the text form and the numeric id, so the two keys stay consistent.
        /// </summary>
        public void Assign(ImportTemplateKey key) { Value = key.Value; Id = key.Id; }

        public override void Assign(int Id)
        {
            Value = EncodeUrlSafeBase64(_SKeyName + "." + Convert.ToString(Id));
            this.Id = Id;
        }

        public override bool TryParse(string key)
        {
            // Any exception from decoding or from converting the id to an int is caught and
            // reported as false.
            try
            {
                string[] args;
                if (!TryDecodeTokens(out args, key))
                    return false;
                if (args.Length != 2)
                    return false;
                if (!FirstKeyEquals(args, _SKeyName))
                    return false;
                Value = key;
                Id = Convert.ToInt32(args[1]);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
