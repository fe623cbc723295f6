/*
 * Variant of the data descriptor that lists several full-access entries instead of one string.
 */
using System.Collections.Generic;

namespace Valraria.Model.Security
{
	public interface ISecDataDescriptorEx : ISecDescriptor
	{
		IEnumerable<string> FullAccess { get; }
	};
}
