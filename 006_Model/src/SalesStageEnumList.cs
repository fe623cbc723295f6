/*
 * Holds a list of ISalesStageObject items together with the SalesStageEnumSchema given to the
 * constructor, as SalesStageEnumSchema.CreateObject builds it; DisplayValue is always null.
 */
using Valraria.Model;

internal class SalesStageEnumList : MxListEnum<ISalesStageObject>, ISalesStageEnumField
{
    private SalesStageEnumSchema salesStageEnumSchema;

    public SalesStageEnumSchema Schema { get { return salesStageEnumSchema; } protected set { salesStageEnumSchema = value; } }

    public override string DisplayValue
    {
        get { return null; }
    }

    public SalesStageEnumList(SalesStageEnumSchema c)
    {
        this.Schema = c;
    }
}
