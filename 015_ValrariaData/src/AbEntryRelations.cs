/*
 * Pairs an entry key, fixed at construction, with an initially empty public list of
 * AbEntryRelationship objects.
 */
namespace Valraria.Data
{
  public class AbEntryRelations
  {
    private string entryKey;

    public System.Collections.Generic.List<AbEntryRelationship> Relations;

    public AbEntryRelations(string Key)
    {
      entryKey = Key;
      this.Relations = new System.Collections.Generic.List<AbEntryRelationship>();
    }
  }
}
