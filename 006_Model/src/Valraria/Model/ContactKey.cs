/*
 * Address book key whose type token is Contact, with the given number.
 */
namespace Valraria.Model
{
    public class ContactKey : AbEntryKey
    {
        public ContactKey()
        {
        }

        public ContactKey(string id, int no)
        {
            AssignTyped("Contact", id, no);
        }
    }
}
