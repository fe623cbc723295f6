namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// IWidgetEnumField contract.
    /// </summary>
    public interface IWidgetEnumField :
        IListEnumField<WidgetEnumSchema, IWidgetObject>
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new WidgetEnumSchema Schema { get; }
    }
}
