/*
 * Address book key whose type token is Company, with number 0.
 */
namespace Valraria.Model
{
    public class CompanyKey : AbEntryKey
    {
        public CompanyKey()
        {
        }

        public CompanyKey(string id)
        {
            AssignTyped("Company", id, 0);
        }
    }
}
