namespace Valraria.Common
{
    /// <summary>
    /// The record type a key field belongs to, as the key-field pages number it (1 address book, 2 opportunity,
    /// 3 campaign, 5 customer service). A company and a person are both address-book entries.
    /// </summary>
    public enum FieldType
    {
        Company = 1,
        Person = 1,
    }

    /// <summary>
    /// Type ids of the address book's basic (non user-defined) fields that some editions leave out of the
    /// key-field lists.
    /// </summary>
    public enum SystemFields
    {
        Status = 4,
        Industry = 5,
        PersonalWebsite = 9,
        PersonalAddress = 10,
    }
}
