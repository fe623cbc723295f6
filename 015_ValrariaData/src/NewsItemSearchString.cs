using System;

// Valraria include file.
using BridaTix;

namespace Valraria.Data
{
  //************************************************************************************************
  /// <summary>
  /// Parses a search string to filter a NewsItem Valraria database query.
  /// </summary>
  public class NewsItemSearchString : MxSearchString
  {
    
    /// <summary>
    /// The GenericMaAccess MA+ object pertinent to the filtering neccessities.
    /// </summary>
    protected BridaTix.INewsItem maAccessObj;
    
    /// <summary>
    /// The only constructor of the class.
    /// </summary>
    /// <param name="pMaHost">The IMaHost object.</param>
    /// <param name="sLoginString">The Valraria login string.</param>
    /// <param name="s">The search string.</param>
    public NewsItemSearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
    {
      bool bSuccess = false;
      
      try
      {
        this.maHost = pMaHost;
        this.loginString = sLoginString;
        // If InitString throws, the finally block disposes this instance before the exception
        // propagates.
        this.InitString(s);
        bSuccess = true;
      }
      finally
      {
        if (!bSuccess)
        {
          this.Dispose(true);          
        }
      }
      
    } //constructor
    
    /// <summary>
    /// Default constructor.
    /// </summary>
    public NewsItemSearchString()
    {
      bool bSuccess = false;
      
      try
      {
        this.InitString("");
        bSuccess = true;
      }
      finally
      {
        if (!bSuccess)
        {
          this.Dispose(true);          
        }
      }
      
    } //constructor

    private void ClearBuffer()
    {
    }

    /// <summary>
    /// Sets the searching filter to enable a specific subset of records.
    /// </summary>
    /// <param name="pMaAccessObj">The GenericMaAccess MA+ object with which to apply the search filter.</param>
    public void SetFilters(ref BridaTix.INewsItem pMaAccessObj)
    {
      this.maAccessObj = pMaAccessObj;

      this.SetFiltersGeneric();

    } //SetFilters

    /// <summary>
    /// Sets the unique ids to the BridaTix. Typically, the ModelObject has unique ids, or, when no unique ids, then
    /// typically, the derived search string class adds a path(*key) filter and shall not be accessing this member function of base class
    /// MxSearchString.
    /// </summary>
    /// <param name="sKeyValue">The unique id.</param>
    protected override void DoKeyFilter(string sKeyValue)
    {
      // Maps a key filter in the search string to a key lookup on the news item object.
      NewsItem.SetObjectKeyMxFieldsFromKeyString(ref this.maAccessObj, sKeyValue);
    }

    /// <summary>
    /// Returns the translation of a MaField to a FriendlyField, or checks whether the MaField falls within the 
    /// meta.
    /// </summary>
    /// <param name="sField">The value to be verified.</param>
    /// <param name="iOpCode">An identification for any translations to take place.</param>
    /// <param name="fldInfo">An optional translated result.</param>
    protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
    {
      // Fields are passed through untranslated, and no field info is returned.
      fldInfo = null;
      return sField;
    }

    /// <summary>
    /// Called at the start of a filter. This function is used to SubFilterStart().
    /// </summary>
    /// <param name="iType">Could be one of the two kinds of logical operations. iType = 0 means AND (default) and iType = 1 
    /// means OR.  The derived class shall call the appropriate MA+ function.</param>
    protected override void DoStartFilter(int iType)
    {
      // iType 1 starts an OR sub-filter; any other value gives AND.
      maAccessObj.SubFilterStart(1 == iType, false);
    }

    /// <summary>
    /// Called at the end of a filter. This function is used to SubFilterEnd().
    /// </summary>
    protected override void DoEndFilter()
    {
      maAccessObj.SubFilterEnd();
    }

    /// <summary>
    /// Called when examing the search string to determine the filter. The derive class shall call the appropriate MA+ 
    /// function e.g. SetFilterLike,...
    /// </summary>
    /// <param name="sFriendlyField">A friendly name that corresponds to the search field.</param>
    /// <param name="sField">sFriendlyField's corresponding column name in the database.</param>
    /// <param name="sSearch">A scalar value.</param>
    /// <param name="bNeg">Indicates whether the operator is !=. This can be used to understand the [Not]Behaviour fro most implementions.</param>
    protected override void DoEqualFilter(string sFriendlyField, string sField, 
      string sSearch, bool bNeg)
    {
      // Negation is accepted only for the importance field; any other negated field throws.
      if (true == bNeg)
      {
        if (0 != sFriendlyField.CompareTo(ar.coe(78917)))
        {
          throw new MxVerifyFieldSearchStringException(ar.coe(29999) + sField);
        }

        // Negated importance is wrapped in a negated sub-filter so only this condition is
        // inverted.
        maAccessObj.SubFilterStart(true, true);
        maAccessObj.Importance = Convert.ToInt32(sSearch);
        maAccessObj.SubFilterEnd();
        return;
      }

      if (0 == sFriendlyField.CompareTo(ar.coe(78928)))
      {
        maAccessObj.User_Context = sSearch;
        return;
      }

      if (0 == sFriendlyField.CompareTo(ar.coe(78917)))
      {
        maAccessObj.Importance = Convert.ToInt32(sSearch);
        return;
      }

      // After user context and importance, topics is the only field still accepted; any other
      // field throws.
      if (0 != sFriendlyField.CompareTo(ar.coe(98273)))
      {
        throw new MxVerifyFieldSearchStringException(ar.coe(29995) + sField);
      }

      if (0 >= sSearch.Length)
      {
        // empty search
        return;
      }

      // The topics are added inside one sub-filter, and each is matched by the three like patterns
      // below.
      maAccessObj.SubFilterStart(false, false);

      string sTopic = "";
      // Separators are normalised to commas, trailing commas trimmed, and one comma appended so
      // the last topic is flushed by the loop.
      foreach (char c in sSearch.Replace(ar.coe(23515), ar.coe(23065)).TrimEnd(ar.coe(23065).ToCharArray()) + ar.coe(23065))
      {
        // The literal comma here must match the character that the separator appended above
        // resolves to, or the topics are never flushed.
        if (',' == c)
        {
          maAccessObj.KeyWords = sTopic;

          string s = ar.coe(53245); 

          // The three patterns match the topic in the middle, at the end, or at the start of a
          // separated keyword list.
          maAccessObj.SetLikeValue(ar.coe(96389), s + sTopic + s);
          maAccessObj.SetLikeValue(ar.coe(96389), sTopic + s);
          maAccessObj.SetLikeValue(ar.coe(96389), s + sTopic);

          sTopic = "";
        }
        else
        {
          sTopic += c.ToString();
        }

      } // foreach

      maAccessObj.SubFilterEnd();

    } //DoEqualFilter

    /// <summary>
    /// Called when examing the search string to determine the filter. The derive class shall call the appropriate MA+ 
    /// function e.g. SetFilterRange, ...
    /// </summary>
    /// <param name="sFriendlyField">A friendly name that corresponds to the search field.</param>
    /// <param name="sField">sFriendlyField's corresponding column name in the database.</param>
    /// <param name="sMin">A scalar value that typically starts a range.</param>
    /// <param name="sMax">A scalar value that typically ends a range.</param>
    /// <param name="bNeg">Indicates whether the operator is 'not exactly within a range'.</param>
    protected override void DoRangeFilter(string sFriendlyField, string sField, 
      string sMin, string sMax, bool bNeg)
    {
      // Only one field accepts a range; any other field throws with the friendly name in the
      // message.
      if (0 != sFriendlyField.CompareTo(ar.coe(78940)))
      {
        throw new MxVerifyFieldSearchStringException(ar.coe(52477) + sFriendlyField);  
      }

      maAccessObj.SubFilterStart(false, bNeg);
      // Only sMax goes through MxDateTime.ToSearchString; sMin is passed to SetRange as given.
      maAccessObj.SetRange(ar.coe(78952), sMin, MxDateTime.ToSearchString(sMax));

      maAccessObj.SubFilterEnd();

    } //DoRangeFilter
    
    /// <summary>
    /// Handles the explicit dispose of the COM object.
    /// </summary>
    /// <param name="bDispose">If true, it is okay to dispose off a ManagedModelObject.</param>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    override protected void Dispose(bool bDispose) 
    { 
      if(bDispose)
      {

        base.Dispose(true); 

      }
      else
      {

        base.Dispose(false); 

      }

    } //Dispose
    
  }
} //Valraria.Data namespace
