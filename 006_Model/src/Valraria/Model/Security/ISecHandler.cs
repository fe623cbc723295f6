/*
 * Base permission checks for create, read, update and delete, with no descriptor.
 */
namespace Valraria.Model.Security
{
	public interface ISecHandler
	{
		bool CanCreate();
		bool CanRead();
		bool CanUpdate();
		bool CanDelete();
	}
}
