/*
 * Adds the four permission checks for list-based two-level descriptors, beside the parameterless
 * base checks.
 */
namespace Valraria.Model.Security
{
	public interface ISecHandler2LvlEx : ISecHandler
	{
		bool CanCreate(ISecDescriptor2LvlEx sd);
		bool CanRead(ISecDescriptor2LvlEx sd);
		bool CanUpdate(ISecDescriptor2LvlEx sd);
		bool CanDelete(ISecDescriptor2LvlEx sd);
	}
}
