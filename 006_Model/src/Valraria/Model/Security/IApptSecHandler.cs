/*
 * Appointment permission checks for create, read, update and delete, each judged against an
 * IApptSecDescriptor.
 */
namespace Valraria.Model.Security
{
	public interface IApptSecHandler : ISecHandler
	{
		bool CanCreate(IApptSecDescriptor sd);
		bool CanRead(IApptSecDescriptor sd);
		bool CanUpdate(IApptSecDescriptor sd);
		bool CanDelete(IApptSecDescriptor sd);
	}
}
