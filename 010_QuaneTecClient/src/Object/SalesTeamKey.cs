/*
 * An Int32 key bound to the object name "SalesTeam". It can be created empty, from a string, or
 * from an integer id.
 */
namespace QuaneTec.Client.Object
{
    public class SalesTeamKey : MxInt32Key
    {
        public SalesTeamKey() : base("SalesTeam")
        {
        }

        public SalesTeamKey(string skey) : base("SalesTeam", skey)
        {
        }

        public SalesTeamKey(int id) : base("SalesTeam", id)
        {
        }
    }
}
