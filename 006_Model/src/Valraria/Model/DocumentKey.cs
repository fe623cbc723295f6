/*
 * Identifies a document by an integer id together with a Value token that encodes the pair
 * Document and the id in URL-safe Base64.
 */
namespace Valraria.Model
{
    /// <summary>
    /// Identifies a document.
    /// </summary>
    public class DocumentKey : MxInt32KeyBase
    {
        protected const string ObjectType = "Document";

        public DocumentKey() : base(EntityType.Document) { }

        public DocumentKey(KeySchema schema) : base(schema, EntityType.Document) { }

        public void Assign(DocumentKey key)
        {
            Value = key.Value;
            Id = key.Id;
        }

        public override void Assign(int typeId)
        {
            // Example: Assign(5) encodes the text Document,5 as Value and sets Id to 5; zero or a
            // negative id clears the key and stores that id.
            if (typeId > 0)
                Value = MxKey.EncodeUrlSafeBase64(ObjectType + "," + typeId);
            else Clear();

            Id = typeId;
        }

        public override bool TryParse(string key)
        {
            string[] parts;
            // A token is accepted only when it decodes to exactly two parts whose first part
            // equals Document.
            if (!MxKey.TryDecodeTokens(out parts, key) || parts.Length != 2 || !MxKey.FirstKeyEquals(parts, ObjectType))
                return false;

            int id = System.Convert.ToInt32(parts[1]);
            if (id == 0)
                return false;

            Id = id;
            // The string received is kept as Value unchanged, not re-encoded.
            Value = key;
            return true;
        }
    }
}
