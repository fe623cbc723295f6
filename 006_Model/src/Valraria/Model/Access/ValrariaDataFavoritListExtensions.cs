/*
 * Builds a two-level security descriptor from a favorite-list record, taking full access from the
 * owner's user id and read access from the ReadAccess field's user id; the second constructor
 * takes both values directly.
 */
using Valraria.Model.Query;
using Valraria.Model.Security;
using Valraria.Data;
using Valraria.Model.Transformation;

namespace Valraria.Model.Access
{
	public static class ValrariaDataFavoritListExtensions
	{
		public static ISecDescriptor2Lvl GetSecDescriptor(this Valraria.Data.FavoriteList fav)
		{
			return new SecDescriptor2Lvl(fav);
		}

		public class SecDescriptor2Lvl : ISecDescriptor2Lvl
		{
			public string FullAccess { get; protected set; }
			public string ReadAccess { get; protected set; }

			public SecDescriptor2Lvl (Valraria.Data.FavoriteList fav)
			{
        FullAccess = Valraria.Data.User.GetUserIdFromKey (fav.Owner.Value);
        ReadAccess = Valraria.Data.User.GetUserIdFromKey (fav.ReadAccess.Value);
			}

			public SecDescriptor2Lvl (string fa, string ra)
			{
				FullAccess = fa;
				ReadAccess = ra;
   		}
		}
	}
}
