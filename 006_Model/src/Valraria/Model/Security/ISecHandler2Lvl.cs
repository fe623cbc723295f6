/*
 * Adds create, read, update and delete checks judged against a string two-level descriptor.
 */
namespace Valraria.Model.Security
{
	public interface ISecHandler2Lvl : ISecHandler
	{
		bool CanCreate(ISecDescriptor2Lvl sd);
		bool CanRead(ISecDescriptor2Lvl sd);
		bool CanUpdate(ISecDescriptor2Lvl sd);
		bool CanDelete(ISecDescriptor2Lvl sd);
	}
}
