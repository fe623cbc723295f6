/*
 * Holds a key for a field-code schema and fills it from a string through TryParse.
 */
namespace Valraria.Model
{
    public class FieldCodeKey : MxKey
    {
        public FieldCodeKey(KeySchema schema) : base((MxFieldSchema)schema)
        { }

        public FieldCodeKey() : base()
        { }

        public void Assign(string skey)
        {
            this.TryParse(skey);
        }
    }
}
