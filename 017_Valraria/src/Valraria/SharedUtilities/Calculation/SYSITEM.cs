namespace Valraria.SharedUtilities.Calculation
{
    /// <summary>
    /// SYSITEM is an enum using SYSTEM code value for getting a system item table. 
    /// </summary>
    public enum SYSITEM
    {
        /// <summary>
        /// These values follow the SYSTEM code order from 0, so reordering changes which system
        /// table each code selects.
        /// </summary>
        CS_PRIORITY = 0,			/**< Case Priority. */
        CS_SEVERITY,				/**< Case Severity. */
        AB_TERRITORY_STATUS,        /**< Territory Status. */
        OP_STATUS,					/**< Opportunity Status. */
        CA_STATUS,					/**< Campaign Status. */
        CA_TYPE						/**< Campaign Type. */
    };
}
