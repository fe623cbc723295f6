/*
 * A territory entry keyed by TerritoryKey. ToString prints the key when it is set, otherwise the
 * Name property, and otherwise the base text.
 */
namespace QuaneTec.Client.Object
{
    public class Territory : MxEntry<TerritorySchema, TerritoryKey>
    {
        public Territory(TerritorySchema sch) :
                base(sch)
        {
        }

        public override string ToString()
        {
            if (HasValue) 
            {
                if (HasPropertyValue("key"))
                {
                    return "Key=" + Key.ToString();
                }
                else if (HasPropertyValue("Name"))
                {
                    return "Name=" + Property("Name").ToString();
                }
            }

            return base.ToString();
        }
    }
}
