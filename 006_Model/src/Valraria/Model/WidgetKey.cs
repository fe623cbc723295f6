namespace Valraria.Model
{
	/// <summary>
	/// Widget key object.
	/// </summary>
	public class WidgetKey : MxKey
	{
		/// <summary>
		/// The parameterless constructor is internal, so code outside the assembly has to supply a
		/// schema.
		/// </summary>
		internal WidgetKey() { }

		/// <summary>
		/// Construct a WidgetKey of the default schema.
		/// </summary>
		public WidgetKey(KeySchema schema) : base(schema) { }
	}
}
