using BridaTix;

namespace Valraria.Data
{
  #region DetailFieldAccess

  /// <summary>
  /// Access to Detail (Extended) Fields.
  /// </summary>
  public class DetailFieldAccess : UdfAccess
  {
    public DetailFieldAccess(IMaHost pMaHost, string sLoginString)
      : base(pMaHost, sLoginString)
    {
      // Turns on reading of UDF values for this access object.
      bAllowUdfRead = true;
    }
  }
  #endregion
}
