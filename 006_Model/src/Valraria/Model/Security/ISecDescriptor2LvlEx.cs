/*
 * List-based two-level descriptor: read-access entries alongside the full-access list.
 */
using System.Collections.Generic;

namespace Valraria.Model.Security
{
	public interface ISecDescriptor2LvlEx : ISecDataDescriptorEx
	{
		IEnumerable<string> ReadAccess { get; }
	}
}
