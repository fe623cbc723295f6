/*
 * Defines the concrete key value; its internal text constructor stores the text through TryParse,
 * so null or empty text leaves it unset.
 */
namespace Valraria.Model
{
    public class KeyField : MxKey
    {
        internal KeyField()
            : base()
        {
        }

        internal KeyField(string txt)
            : this()
        {
            TryParse(txt);
        }

        public KeyField( KeySchema schema )
            : base( schema )
        {
        }
    }
}
