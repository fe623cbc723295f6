/*
 * Pairs a token string with the UidKey of a user.
 */
namespace Valraria.Model.Security
{
	public interface ISecUserDescriptor
	{
		string Token { get; }
		UidKey User { get; }
	}
}
