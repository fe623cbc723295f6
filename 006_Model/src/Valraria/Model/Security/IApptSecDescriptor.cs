/*
 * Appointment security descriptor that adds a private flag to the list-based two-level descriptor.
 */
namespace Valraria.Model.Security
{
	public interface IApptSecDescriptor : ISecDescriptor2LvlEx
	{
		bool Private { get; }
	}
}
