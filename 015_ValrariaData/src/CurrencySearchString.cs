/*
 * Builds a currency search string on top of MxSearchString. The constructors set up the string
 * through InitString, and SetFilters stores the currency access object before running the base's
 * generic filter pass. DoKeyFilter applies a key through Currency.SetKeyFilter on that stored
 * object.
 */
namespace Valraria.Data
{
  /// <summary>
  /// Build an instance of this class
  ///   to generate a search string from the 
  ///   CurrencySearchString structure.
  /// </summary>
  public class CurrencySearchString : MxSearchString
  {
    protected BridaTix.ICurrency maCurrency;

    public CurrencySearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
    {
      try
      {
        maHost = pMaHost;
        loginString = sLoginString;
        InitString(s);
      }
      catch
      {
        // If setup throws, the base disposal releases the partly built object before the exception
        // is rethrown unchanged.
        base.Dispose(true);
        throw;
      }
    }

    /// <summary>
    /// maHost and loginString stay unset here.
    /// </summary>
    public CurrencySearchString()
    {
      try
      {
        InitString("");
      }
      catch
      {
        base.Dispose(true);
        throw;
      }
    }

    private void ReleaseResources()
    {
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          ReleaseResources();
        }
        finally
        {
          // finally makes the base disposal run even if ReleaseResources throws.
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    public void SetFilters(ref BridaTix.ICurrency pMaAccessObj)
    {
      // Stored first, so any DoKeyFilter call made during SetFiltersGeneric sees it.
      maCurrency = pMaAccessObj;
      base.SetFiltersGeneric();
    }

    protected override void DoKeyFilter(string sKeyValue)
    {
      Currency.SetKeyFilter(ref maCurrency, sKeyValue);
    }
  }
}
