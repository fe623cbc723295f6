namespace Valraria.Model
{
    using Models;

    /// <summary>
    /// ISalesStageEnumField contract.
    /// </summary>
    public interface ISalesStageEnumField :
        IListEnumField<SalesStageEnumSchema, ISalesStageObject>
    {
        /// <summary>
        /// Schema of the mutli-value object
        /// </summary>
        new SalesStageEnumSchema Schema { get; }
    }
}
