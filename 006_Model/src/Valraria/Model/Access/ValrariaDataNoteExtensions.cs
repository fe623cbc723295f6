/*
 * Builds a two-level security descriptor from a note, mapping its owner key to the full-access
 * user id and its read-access key to the read user id through User.GetUserIdFromKey.
 */
using Valraria.Data;
using Valraria.Model.Security;

namespace Valraria.Model.Access
{
    public static class ValrariaDataNoteExtensions
    {
        public static ISecDescriptor2Lvl GetSecDescriptor(this Note note)
        {
            return new SecDescriptor2Lvl(note);
        }

        public class SecDescriptor2Lvl : ISecDescriptor2Lvl
        {
            public string FullAccess { get; protected set; }
            public string ReadAccess { get; protected set; }

            public SecDescriptor2Lvl(Note note)
            {
                // Both ids are resolved at construction, so later changes to the note do not reach
                // this descriptor.
                FullAccess = User.GetUserIdFromKey(note.Owner.Value);
                ReadAccess = User.GetUserIdFromKey(note.ReadAccess.Value);
            }

            public SecDescriptor2Lvl(string fa, string ra)
            {
                FullAccess = fa;
                ReadAccess = ra;
            }
        }
    }
}
