/*
 * Holds one calendar user as three public strings: ID, key and display name. The parameterless
 * constructor leaves all three null.
 */
namespace Valraria.Wireless.Content.Calendar
{
    public class CalendarUser
    {
        public string userID;
        public string userKey;
        public string displayName;

        public CalendarUser()
        {
        }

        public CalendarUser(string UserID, string UserKey, string DisplayName)
        {
            userID = UserID;
            userKey = UserKey;
            displayName = DisplayName;
        }
    }
}
