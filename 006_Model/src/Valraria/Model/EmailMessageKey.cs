namespace Valraria.Model
{
    /// <summary>
    /// Class that contains the key of an email message entity.
    /// </summary>
    public class EmailMessageKey : MxEntityKeyBase
    {
        /// <summary>
        ///  The name of the table associated with this entity type.
        /// </summary>
        public const string ObjectName = "EmailMessage";
        
        /// <summary>
        /// <see cref="MxKey"/>
        /// </summary>
        public EmailMessageKey() : base("EmailMessage") { EntityType = EntityType.EmailMessage; }
        /// <summary>
        /// <see cref="MxKey"/>
        /// </summary>
        public EmailMessageKey(KeySchema schema) : base(schema, "EmailMessage") { EntityType = EntityType.EmailMessage; }
        
        /// <summary>
        /// <see cref="MxKey"/>
        /// </summary>
        public override void Clear() { base.Clear(); EntityType = EntityType.EmailMessage; }
    }
}
