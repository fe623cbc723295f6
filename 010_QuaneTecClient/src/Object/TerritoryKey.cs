/*
 * An Int32 key bound to the object name "Territory". It can be built empty, from a string, or from
 * an integer id, and its TryParse simply calls the base parser.
 */
namespace QuaneTec.Client.Object
{
    public class TerritoryKey : MxInt32Key
    {
        public TerritoryKey() : base("Territory")
        {
        }

        public TerritoryKey(string value) : 
                base("Territory", value)
        {
        }

        public TerritoryKey(int id) : 
                base("Territory", id)
        {
        }

        public override bool TryParse(string value)
        {	
            return base.TryParse(value);
        }
    }
}
