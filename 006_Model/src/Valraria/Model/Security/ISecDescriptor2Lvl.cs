/*
 * Adds a read-access string to the full-access string, giving two access levels.
 */
namespace Valraria.Model.Security
{
	public interface ISecDescriptor2Lvl : ISecDataDescriptor
	{
		string ReadAccess { get; }
	}
}
