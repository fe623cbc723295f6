/*
 * Create, read, update and delete checks judged against a data descriptor holding a single
 * full-access string.
 */
namespace Valraria.Model.Security
{
	public interface ISecDataHandler : ISecHandler
	{
		bool CanCreate(ISecDataDescriptor sd);
		bool CanRead(ISecDataDescriptor sd);
		bool CanUpdate(ISecDataDescriptor sd);
		bool CanDelete(ISecDataDescriptor sd);
	}

}
