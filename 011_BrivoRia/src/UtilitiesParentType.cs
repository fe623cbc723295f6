/*
 * Maps a toolbar parent to the key its cached position is stored under. An Explorer gives
 * TbarName_Explorer, and an Inspector showing a contact or mail item gives TbarName_Contact or
 * TbarName_Mail. Anything else gives an empty string. GetValrariaToolbar reads ToolbarPosCache
 * with this key.
 */
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    public static class UtilitiesParentType
    {
        public static string ParentType(object parent)
        {
            string parentType = "";

            if (parent is Explorer)
            {
                parentType = Utilities.TbarName_Explorer;
            }
            else if (parent is Inspector)
            {
                Inspector inspector = parent as Inspector;
                if (inspector.CurrentItem is ContactItem)
                {
                    parentType = Utilities.TbarName_Contact;
                }
                else if (inspector.CurrentItem is MailItem)
                {
                    parentType = Utilities.TbarName_Mail;
                }
            }

            return parentType;
        }
    }
}
