/*
 * A UdfItemKey subtype whose two constructors simply forward to the base.
 */
namespace Valraria.Model
{
  using Newtonsoft.Json;

  public class CaseStatusGroupKey: UdfItemKey
  {
    public CaseStatusGroupKey ()
    : base()
    { }

    public CaseStatusGroupKey (KeySchema schema)
    : base(schema)
    { }
  }
}
