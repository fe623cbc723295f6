namespace Valraria.Model
{
    /// <summary>
    /// Field schema
    /// </summary>
    public class ColumnDefEnumField : MxEnum2List<ColumnDefEnumSchema, ColumnDefSchema, ColumnDefObject> 
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sch"></param>
        public ColumnDefEnumField( ColumnDefEnumSchema sch ) : base( sch ) {}
    }

}
