/*
 * Gives a data-layer Document a two-level security descriptor that holds full-access and
 * read-access user ids. GetSecDescriptor wraps the document in SecDescriptor2Lvl, which converts
 * the document's Owner and ReadAccess key values into user ids. The second constructor takes both
 * strings directly.
 */
using Valraria.Data;
using Valraria.Model.Security;

namespace Valraria.Model.Access
{
    public static class ValrariaDataDocumentExtensions
    {
        public static ISecDescriptor2Lvl GetSecDescriptor(this Valraria.Data.Document o)
        {
            return (ISecDescriptor2Lvl)new ValrariaDataDocumentExtensions.SecDescriptor2Lvl(o);
        }

        public class SecDescriptor2Lvl : ISecDescriptor2Lvl, ISecDataDescriptor, ISecDescriptor
        {
            public string FullAccess { get; protected set; }

            public string ReadAccess { get; protected set; }

            public SecDescriptor2Lvl(Valraria.Data.Document o)
            {
                this.FullAccess = Valraria.Data.User.GetUserIdFromKey(o.Owner.Value);
                this.ReadAccess = Valraria.Data.User.GetUserIdFromKey(o.ReadAccess.Value);
            }

            public SecDescriptor2Lvl(string fa, string ra)
            {
                this.FullAccess = fa;
                this.ReadAccess = ra;
            }
        }
    }
}
