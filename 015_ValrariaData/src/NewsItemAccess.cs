using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

// Valraria include file.
using BridaTix;

namespace Valraria.Data
{
  //************************************************************************************************
  /// <summary>
  /// Used to read, insert, update and delete Valraria news items through the INewsItem interface.
  /// </summary>
  public class NewsItemAccess : MxAbAccess
  {    
    private BridaTix.INewsItem maNewsItem;

    /// <summary>
    /// Collects the email address strings of the contacts who want email alerts about the topics of a news item.
    /// </summary>
    /// <param name="pNewsItem">The news item whose topics are matched.</param>
    /// <param name="sEntryType">The display value of the entry types to match.</param>
    /// <param name="iTopicListId">The id of the topic option list.</param>
    /// <returns>A list of email address strings.</returns>
    private System.Collections.ArrayList GetAlertRecipients(NewsItem pNewsItem, string sEntryType, int iTopicListId)
    {
      System.Collections.ArrayList arrayListEmailString = new System.Collections.ArrayList();

      // Wrapping the keyword string in the same delimiter as each topic lets IndexOf match whole
      // topics only, so a topic never matches as a fragment of a longer one.
      string sKeyWords = ar.coe(31526) + pNewsItem.KeyWords.ToString() + ar.coe(31526);

      string sEntryTypeIds = "";
      string sTopicListIds = "";

      OptionAccess opAccess = new OptionAccess(m_pMaHost, m_sLoginString);
      UdfAccess maUdfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
      maUdfAccess.m_oObjectCulture = m_oObjectCulture;
      OptionList optList;
      string sDisplayVal, sFieldVal;
      // Get all topics values in sKeyWords
      {
        optList = new OptionList();
        // Loads the options of the topic list given by iTopicListId; only options whose display
        // value appears in the news item's keywords contribute their field values.
        opAccess.AddDetailDefOptionList(optList, Convert.ToInt32(OptionListID.OPTIONLIST_NEWS_TOPIC), iTopicListId, true, false);
        System.Collections.IEnumerator iter = optList.GetEnumerator();
        if (iter.MoveNext())
        {
          do
          {
            Option currentOption = (iter.Current as Option);
            sDisplayVal = currentOption.m_sDisplayVal;
            if (-1 != sKeyWords.IndexOf(ar.coe(31526) + sDisplayVal.ToString() + ar.coe(31526)))
            {
              sFieldVal = currentOption.m_sFieldVal;
              sTopicListIds += sFieldVal.ToString() + ar.coe(23065);
            }
          }
          while (iter.MoveNext());
        }
      }

      // Strips the trailing separator left by the loop; if no topic matched, the list stays empty
      // and is passed as such to SetDetailIn below.
      sTopicListIds = sTopicListIds.Trim(ar.coe(23515).ToCharArray());

      // Get all entry types whose display value matches sEntryType
      {
        optList = new OptionList();
        // The entry type options always come from list 60030, the same id used for the entry type
        // detail filter further down.
        opAccess.AddDetailDefOptionList(optList, Convert.ToInt32(OptionListID.OPTIONLIST_AB_ENTRYTYPE), 60030, true, false);
        System.Collections.IEnumerator iter = optList.GetEnumerator();
        if (iter.MoveNext())
        {
          do
          {
            Option currentOption = (iter.Current as Option);
            sDisplayVal = currentOption.m_sDisplayVal;
            // CompareTo is culture-sensitive, so the match follows the current culture's
            // comparison rules and is not a plain ordinal test.
            if (0 == sEntryType.CompareTo(sDisplayVal))
            {
              sFieldVal = currentOption.m_sFieldVal;
              sEntryTypeIds += sFieldVal.ToString() + ar.coe(23065);
            }
          }
          while (iter.MoveNext());
        }
      }

      // As with the topics, the trailing separator is trimmed so the id list ends with an id.
      sEntryTypeIds = sEntryTypeIds.Trim(ar.coe(23515).ToCharArray());

      // The account object is created per call and released by MxAccess.ReleaseComObject at the end, independent
      // of the news item object held by the class.
      BridaTix.IAccount maccess = m_pMaHost.CreateObject(ar.coe(52448), m_sLoginString) as BridaTix.IAccount;
      maccess.Clear();
      maccess.BeginSelectFilter(false);
      maccess.SetFilterLike(ar.coe(52456), ar.coe(17502), false, false);
      maccess.SetFilterLike(ar.coe(52456), ar.coe(17504), false, false);
      maccess.SetFilterLike(ar.coe(52456), ar.coe(32361), false, false);
      maccess.SetFilterLike(ar.coe(52456), ar.coe(32364), false, false);
      maccess.EndSelectFilter();
      // Both detail filters must match: the contact needs one of the matched topics and one of the
      // matched entry types.
      maccess.SetDetailIn(iTopicListId, 0, sTopicListIds, false);
      maccess.SetDetailIn(60030, 0, sEntryTypeIds, false);
      maccess.SetDetailLike(60035, ar.coe(53245), false);
      maccess.SetDetailLike(60036, ar.coe(53245), false);

      if (true == maccess.Select(0))
      {
        do
        {
          MxKey maxKey = new MxKey();

          maxKey.ObjectName = ar.coe(19318);
          // The key value joins the client id and the contact number, and it selects the contact
          // whose best e-mail address is looked up.
          maxKey.Value = maccess.Client_Id + ar.coe(17518) + Convert.ToString(maccess.Contact_Number);

          // sEntryType is reused as the output buffer for the address string; its parameter value
          // is no longer needed at this point.
          sEntryType = "";
          Email.AddToEmailAddressString(ref sEntryType, AbEntry.ConstructFullName(maccess.First_Name.ToString(), maccess.Initial.ToString(), maccess.Name.ToString(), true), maUdfAccess.GetBestEmailAddress(maxKey.ToString(), true, false));

          // Contacts for whom no address string was built are skipped, so the returned list holds
          // only non-empty strings.
          if (0 < sEntryType.Length)
          {
            arrayListEmailString.Add(sEntryType);
          }
        }
        while (true == maccess.GetNext());

        maccess.EndSelect();
      }
      else if (2007 != maccess.GetLastEventCode())
      {
        throw new MxMaAccessReadException(maccess.GetLastEventDesc());    
      }

      maccess.Clear();

      MxAccess.ReleaseComObject(maccess);

      return arrayListEmailString;
    }

    /// <summary>
    /// The only constructor of the class.
    /// </summary>
    /// <param name="pMaHost">The IMaHost object.</param>
    /// <param name="sLoginString">The Valraria login string.</param>
    public NewsItemAccess(BridaTix.IMaHost pMaHost, string sLoginString)
    {
      // If InitAbFields or CreateObject throws, the finally block disposes the base so a
      // half-built object does not keep its host resources.
      bool bSuccess = false;

      try
      {
        InitAbFields(ref pMaHost, sLoginString);
        maNewsItem = pMaHost.CreateObject(ar.coe(79146), sLoginString) as BridaTix.INewsItem;
        bSuccess = true;
      }
      finally
      {
        if (!bSuccess)
        {
          base.Dispose(true);          
        }
      }

    }  

    /// <summary>
    /// Clears IMaHost's buffer.
    /// </summary>
    private void ClearBuffer()
    {
      maNewsItem.Clear();
      // Releases the COM object after clearing it; after this the news item object must not be
      // used again.
      MxAccess.ReleaseComObject(maNewsItem);
    }

    /// <summary>
    /// Reads a list of values from Valraria using the INewsItem interface.
    /// </summary>
    /// <param name="sSearchString">The search string to filter the search.</param>
    /// <param name="iMaxRecords">The maximum number of records to retrieve.</param>
    /// <returns>A NewsItemList object filled with data.</returns>
    public NewsItemList ReadList(string sSearchString, int iMaxRecords)
    {
      NewsItem pNewsItem;
      NewsItemList pNewsItemList = new NewsItemList();

      try
      {
        this.maNewsItem.Clear();

        // A null or empty search string applies no filter, so every record is read up to
        // iMaxRecords.
        if (null != sSearchString && 0 < sSearchString.Length)
        {
          NewsItemSearchString pNewsItemSearchString = new NewsItemSearchString(this.m_pMaHost, this.m_sLoginString, sSearchString);
          pNewsItemSearchString.SetFilters(ref this.maNewsItem);
        }

        // ReadList passes 0 from its shorter overloads, and that value is used for the unfiltered
        // default read.
        if (true == this.maNewsItem.Select(iMaxRecords))
        {
          do
          {
            pNewsItem = new NewsItem();
            pNewsItem.SetFieldLabels(this.m_pMaHost, this.m_sLoginString, this.fieldNamesResource);
            // Only records that ReadProps reports as loaded are added to the list; the others are
            // dropped without an error.
            if (true == pNewsItem.ReadProps(this.maNewsItem))
            {
              pNewsItemList.Add(pNewsItem);
            }
          }
          while (true == maNewsItem.GetNext());

          this.maNewsItem.EndSelect();
        }
        else
        {
          // Event code 2007 means no record was found, which gives an empty list instead of an
          // exception.
          if (2007 != this.maNewsItem.GetLastEventCode())
          {
            throw new MxMaAccessReadException(maNewsItem.GetLastEventDesc());    
          }
        }
      }
      catch (COMException e)
      {
        throw new MxMaAccessComException(e.ToString());    
      }
      
      return pNewsItemList;
    } //ReadList

    /// <summary>
    /// Reads a list of values from Valraria using the INewsItem interface.
    /// </summary>
    /// <param name="sSearchString">The search string to filter the search.</param>
    /// <returns>A NewsItemList object filled with data.</returns>
    public NewsItemList ReadList(string sSearchString)
    {
      return ReadList(sSearchString, 0);
    } //ReadList

    /// <summary>
    /// Reads a list of values from Valraria using the INewsItem interface.
    /// </summary>
    /// <returns>A NewsItemList object filled with data.</returns>
    public NewsItemList ReadList()
    {
      return ReadList("", 0);
    } //ReadList

    /// <summary>
    /// Sends an email to each person who wants email alerts about a subject matter.
    /// </summary>
    /// <param name="pNewsItem">The news item the alert is about.</param>
    /// <param name="sFrom">The sender of the emails.</param>
    /// <param name="sSubjectPrefix">The text put before the headline in the subject.</param>
    /// <param name="sBodyPrefix">The text put at the start of the body.</param>
    /// <param name="sBodySuffix">The text put at the end of the body.</param>
    /// <param name="sCategory">The display value of the entry types of the recipients.</param>
    /// <param name="iInterestsTypeId">The id of the topic option list.</param>
    public void SendEmailAlerts(NewsItem pNewsItem, string sFrom, string sSubjectPrefix, string sBodyPrefix, string sBodySuffix, string sCategory, int iInterestsTypeId)
    {
      System.Collections.ArrayList arrayListEmailString = GetAlertRecipients(pNewsItem, sCategory, iInterestsTypeId);

      // With no recipients, no EmailAccess is created and no e-mail is inserted.
      if (0 >= arrayListEmailString.Count)
      {
        return;
      }

      EmailAccess emailAccess = new EmailAccess(m_pMaHost, m_sLoginString);

      StringBuilder bodyBuilder = new StringBuilder();
      bodyBuilder.Append(sBodyPrefix);
      // The separator after the body prefix is added only when a prefix exists, so an empty prefix
      // leaves no blank leading line.
      if (0 < sBodyPrefix.Length)
      {
        bodyBuilder.Append(ar.coe(31541));
      }
      bodyBuilder.Append(ar.coe(79073));
      bodyBuilder.Append(pNewsItem.Headline.ToString());
      bodyBuilder.Append(ar.coe(31541));
      bodyBuilder.Append(pNewsItem.Abstract.ToString());
      bodyBuilder.Append(ar.coe(78993));
      bodyBuilder.Append(sBodySuffix);
      // The body is built once and shared by every e-mail, since it does not depend on the
      // recipient.
      string sBody = bodyBuilder.ToString();

      string sText;

      foreach (object oTo in arrayListEmailString)
      {          
        Email eMails = new Email();

        eMails.To.m_sValue = oTo.ToString();
        eMails.From.m_sValue = sFrom;
                        
        // Trailing separator characters are removed from the prefix before one is appended, so the
        // subject never has two of them between the prefix and the headline.
        sText = sSubjectPrefix.TrimEnd(ar.coe(23521).ToCharArray()) + ar.coe(23521) + pNewsItem.Headline.ToString();

        eMails.Subject.m_sValue = sText;
        eMails.Body.m_sValue = sBody;

        eMails.Priority.m_iValue = 1;

        emailAccess.Insert(eMails);
      }

    } //SendEmailAlerts

    /// <summary>
    /// Inserts a Valraria news item.
    /// </summary>
    /// <param name="pNewsItem">The object to be inserted in the database.</param>
    public void Insert(NewsItem pNewsItem)
    {
      try
      {
        // The loop runs only once; each path either throws or reaches the break.
        while (true) 
        {
          maNewsItem.Clear();

          bool bForEmail = false;
          // The true argument marks an insert; the last argument only matters to Update.
          if (true == pNewsItem.SetObjectMxFields(maNewsItem, true, ref bForEmail))
          {

            if (true == maNewsItem.Insert())
            {
              // Reloads the wrapper from the inserted record so it takes values set by the
              // database.
              pNewsItem.ReadProps(maNewsItem);
            }
            else
            {
              throw new MxMaAccessInsertException(maNewsItem.GetLastEventDesc());  
            }
          }
          else
          {
            throw new MxSaveObjectPropsException();  
          }
          
          break;
          
        }
      }
      catch (COMException e)
      {
        throw new MxMaAccessComException(e.ToString());    
      }
      
    } //Insert

    /// <summary>
    /// Updates a Valraria news item.
    /// </summary>
    /// <param name="pNewsItem">The object to be updated in the database.</param>
    public void Update(NewsItem pNewsItem)
    {
      try
      {
        while (true)
        {
          maNewsItem.Clear();

          // The record is located by key first; Update needs the selected row in the buffer.
          NewsItem.SetObjectKeyMxFieldsFromKeyString(ref this.maNewsItem, pNewsItem.m_key.ToString());
          if (true == maNewsItem.Select(1))
          {
            bool bForEmail = false;
            if (true == pNewsItem.SetObjectMxFields(maNewsItem, false, ref bForEmail))
            {

              // The database update runs only when bForEmail is set; otherwise the call returns
              // without writing and without an error.
              if (true == bForEmail)
              {
                if (true == maNewsItem.Update())
                {
                  pNewsItem.ReadProps(maNewsItem);
                }
                else
                {  
                  throw new MxMaAccessUpdateException(maNewsItem.GetLastEventDesc());    
                }
              }
            }
            else
            {
              throw new MxSaveObjectPropsException();
            }
          }
          else
          {
            throw new MxFindObjectException();
          }

          break;
          
        } // while
      }
      catch (COMException e)
      {
        throw new MxMaAccessComException(e.ToString());    
      }

    } //Update
    
    /// <summary>
    /// Deletes a Valraria news item.
    /// </summary>
    /// <param name="sKey">The text of the key.</param>
    public void Delete(string sKey)
    {
      try
      {
        bool bKeyType;
        // The key is disposed right after the type check; only the boolean result is kept.
        using (MxKey pMxKey = new MxKey(sKey))
        {
          bKeyType = pMxKey.IsForObject(ar.coe(79146));
        }

        while (true)
        {
          // A key that is not for a news item throws MxKeyTypeException before any database
          // access.
          if (bKeyType != false)
          {

            while (true)
            {

              maNewsItem.Clear();
                
              NewsItem.SetObjectKeyMxFieldsFromKeyString(ref this.maNewsItem, sKey);

              if (true == maNewsItem.Select(1))
              {
                
                if (false == maNewsItem.Delete())
                {
                  throw new MxMaAccessDeleteException();   
                }
                
              }
              else
              {
                throw new MxFindObjectException();  
              }

              break;
              
            }
          } // if
          else
          {
            throw new MxKeyTypeException(sKey);  
          }
          
          break;
                
        } //while
      }
      catch (COMException e)
      {
        throw new MxMaAccessComException(e.ToString());    
      }

    } //Delete      
    
    /// <summary>
    /// Deletes a Valraria news item from the database.
    /// </summary>
    /// <param name="pNewsItem">A NewsItem wrapper object.</param>
    public void Delete(NewsItem pNewsItem)
    {
      try
      {

        maNewsItem.Clear();

        NewsItem.SetObjectKeyMxFieldsFromKeyString(ref this.maNewsItem, pNewsItem.m_key.ToString());
        if (true == maNewsItem.Select(1))
        {
          if (false == maNewsItem.Delete())
          {
            throw new MxMaAccessDeleteException();   
          }
        }
        else
        {
          throw new MxFindObjectException();  
        }            
        
      }
      catch (COMException e)
      {
        throw new MxMaAccessComException(e.ToString());    
      }

    } //Delete      
    
    /// <summary>
    /// Handles the explicit dispose of the COM object.
    /// </summary>
    /// <param name="bDispose">If true, it is okay to dispose off a ManagedModelObject.</param>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    override protected void Dispose(bool bDispose) 
    { 
      if(bDispose)
      {

        // The finally block makes the base dispose run even if clearing or releasing the COM
        // object throws.
        try
        {

          this.ClearBuffer();

        }
        finally
        {

          base.Dispose(true); 

        }

      }
      else
      {

        base.Dispose(false);

      }

    } //Dispose
    
  }
} //Valraria.Data namespace
