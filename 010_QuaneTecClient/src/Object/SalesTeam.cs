/*
 * A sales team entry keyed by SalesTeamKey. ToString prints the key when one is set and otherwise
 * a display name, and falls back to the base text in every other case.
 */
namespace QuaneTec.Client.Object
{
    public class SalesTeam : MxEntry<SalesTeamSchema, SalesTeamKey>
    {
        public SalesTeam(SalesTeamSchema sch) :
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
                    return "DisplayName=" + Property("DisplayName").ToString();
                }
            }

            return base.ToString();
        }
    }
}
