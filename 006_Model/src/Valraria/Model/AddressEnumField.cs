namespace Valraria.Model
{
    /// <summary>
    /// Field schema
    /// </summary>
    public class AddressEnumField : MxListEnum<IAddressObject>, IAddressEnumField, IMxEnum2List<AddressEnumSchema, AddressSchema, IAddressObject>
    {
        /// <summary>
        /// The schema is held here directly because this class derives from MxListEnum, not from
        /// the schema-aware MxEnum2List base.
        /// </summary>
        private AddressEnumSchema SchemaInstance;

        /// <summary>
        /// The schema that this value field is based on.
        /// </summary>
        public AddressEnumSchema Schema { get { return SchemaInstance; } protected set { SchemaInstance = value; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sch"></param>
        public AddressEnumField( AddressEnumSchema sch )
        {
            Schema = sch;
        }
    }

}
