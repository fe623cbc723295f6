using System;

namespace Valraria.Model.Serialization
{
	/// <summary>
	/// Marks a schema member that is internal to the model: it is not part of the field's public
	/// description.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class InternalValueAttribute : Attribute
	{
	}
}
