using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// Base class for simple value, such as string, numeric, boolean, etc.
	/// </summary>
	public abstract class MxValue : MxObject
	{
		/// <summary>
		/// Text shown to users; each concrete value type defines how it maps to and from its stored
		/// value.
		/// </summary>
		public abstract string DisplayValue
		{
			get;
			set;
		}
	} // MxValue
} // namespace QuaneTec.Client.Object
