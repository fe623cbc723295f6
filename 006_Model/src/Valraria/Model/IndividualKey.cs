/*
 * Address book key whose type token is Individual, with number 0.
 */
namespace Valraria.Model
{
    public class IndividualKey : AbEntryKey
    {
        public IndividualKey()
        {
        }

        public IndividualKey(string id)
        {
            AssignTyped("Individual", id, 0);
        }
    }
}
