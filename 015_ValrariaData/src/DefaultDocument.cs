using Valraria.Svr;

namespace Valraria.Data
{
  /// <summary>
  /// Used for any job item that has no more specific Document type; adds nothing to the base.
  /// </summary>
  public class DefaultDocument :
    //The Default Document class represents all items in a job that do not have
    //a special Document derivative.
    Document
  {

    public DefaultDocument()
    {
    }

  }
}
