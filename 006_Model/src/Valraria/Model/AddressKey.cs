/*
 * Key for address entities: every constructor sets EntityType to Address, and the id-and-number
 * constructor also assigns both parts straight away.
 */
namespace Valraria.Model
{
  public class AddressKey: MxEntityKeyBase
  {
    public const string ObjectName = "Address";
    public AddressKey(): base(ObjectName)
    {
      EntityType = Model.EntityType.Address;
    }

    /// <summary>
    ///     Initializes a new instance of the <see cref="AddressKey" /> class.
    /// </summary>
    /// <param name="schema">The schema.</param>
    public AddressKey(KeySchema schema): base(schema, ObjectName)
    {
      EntityType = Model.EntityType.Address;
    }
    
    public AddressKey(string id, int number): base(ObjectName)
    {
        EntityType = Model.EntityType.Address;
        Assign(id, number);
    }

    public override void Clear()
    {
      // base.Clear runs first and EntityType is set after it, so a cleared key still reports
      // Address.
      base.Clear();
      EntityType = Model.EntityType.Address;
    }
  }
}
