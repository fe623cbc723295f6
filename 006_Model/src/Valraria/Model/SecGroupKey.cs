/*
 * Uid-based key for security groups; Assign forwards to the UidKey overload.
 */
namespace Valraria.Model
{
	public class SecGroupKey: UidKey
	{
		#region Constructors
		internal SecGroupKey()
		{
		}
		
		public SecGroupKey(KeySchema schema)
			: base(schema)
		{
		}
		#endregion

		#region Methods

		public void Assign(SecGroupKey key)
		{
			base.Assign((UidKey)key);
		}
		#endregion
	}
}
