/*
 * Uid-based key for users, with the same Assign forwarding as SecGroupKey.
 */
namespace Valraria.Model
{
	public class UserKey: UidKey
	{
		internal UserKey() { }
		public UserKey(KeySchema schema) : base(schema){ }
		public UserKey(string v, bool key = false) : base(v,key) {}
		public void Assign(UserKey key)
		{
			base.Assign((UidKey)key);
		}
	}
}
