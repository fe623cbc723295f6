namespace QuaneTec.Client.TJson
{
using global::QuaneTec.Client.Object;

/// <summary>
/// Enum of email addresses; each item uses EmailAddressTransformer built from the enum's item
/// schema.
/// </summary>
public class EmailAdrressEnumTransformer : MxEnumTransformer<EmailAddressSchema, EmailAddress> {
	public EmailAdrressEnumTransformer(EmailAddressEnumSchema sch) : base(sch)
	{
        T = new EmailAddressTransformer(sch.Item);
	}
}
}
