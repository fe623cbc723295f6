/*
 * Key type that InteractionSchema creates for its UId field; Assign fills it by parsing a string.
 */
namespace Valraria.Model
{
    public class InteractionKey: MxKey
    {
        public InteractionKey(KeySchema schema) : base(schema)
        {
        }
        public InteractionKey()
        {
        }

        public void Assign(string skey)
        {
            TryParse(skey);
        }
    }
}
