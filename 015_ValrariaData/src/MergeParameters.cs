using System.Collections;
using System.Globalization;

namespace Valraria.Data {
  /// <summary>
  ///   Container for parameters used to do a merge of a word processor document.
  /// </summary>
  public class MergeParameters {
    public MxAbObject pEntry;
    public MxAbObject pAssociateEntry;

    /// <summary>
    /// The Addbook entry that this is all about (main merge object, if
    /// any).
    /// </summary>
    public MxAbObject pAbEntry;

    /// <summary>
    /// Associated entry we are doing these combos and lists for. 
    /// </summary>
    public MxAbObject pApEntry;

    /// <summary>
    ///  A hashtable associating login ids with username-groupname strings
    /// </summary>
    public Hashtable pUsersAndGroupsHash;

    public Hashtable pCurrencyInfoHash;

    public Hashtable pTerritoryHash;

    /// <summary>
    ///    Hash table of totalling based fields
    /// </summary>
    /// <remarks>
    ///    We are using the custom field name as key and the Field sent as the associated value.
    /// </remarks>
    public Hashtable pTotalsHash;


    /// <summary>
    ///     Used to filter columns based on user rights.
    /// </summary>
    public ColumnSetupAccess csAccess;

    public ValueDataSet ds;

    public CultureInfo pCulture;
    public MxDurationNames pDurationNames;
    public bool bUseShortDateFormat;

    /// <summary>
    /// Construct a new object with everything initialized to null or false.
    /// </summary>
    public MergeParameters() {
      // pEntry, pAssociateEntry, pUsersAndGroupsHash, pCurrencyInfoHash and pCulture are not set
      // here and keep their default of null.
      pAbEntry = null;
      pApEntry = null;
      pTerritoryHash = null;
      pTotalsHash = null;
      csAccess = null;
      ds = null;
      pDurationNames = null;
      bUseShortDateFormat = false;
    }

    /// <summary>
    /// Return a shallow copy of the given object.
    /// </summary>
    public MergeParameters Clone() {
      // Shallow copy: the hashtables, entries and ValueDataSet are shared with the original, so
      // changing their contents affects both copies.
      MergeParameters pNew = new MergeParameters();

      pNew.pEntry = this.pEntry;
      pNew.pAssociateEntry = this.pAssociateEntry;
      pNew.pAbEntry = this.pAbEntry;
      pNew.pApEntry = this.pApEntry;
      pNew.pUsersAndGroupsHash = this.pUsersAndGroupsHash;
      pNew.pCurrencyInfoHash = this.pCurrencyInfoHash;
      pNew.pTerritoryHash = this.pTerritoryHash;
      pNew.pTotalsHash = this.pTotalsHash;
      pNew.csAccess = this.csAccess;
      pNew.ds = this.ds;
      pNew.pCulture = this.pCulture;
      pNew.pDurationNames = this.pDurationNames;
      pNew.bUseShortDateFormat = this.bUseShortDateFormat;

      return pNew;
    }

  }   // class MergeParameters
}
