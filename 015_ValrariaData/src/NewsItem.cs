using System;
using System.Xml.Serialization;
using BridaTix;
using System.Runtime.InteropServices;


namespace Valraria.Data
{
	/// <summary>
	/// Summary description for NewsItem.
	/// </summary>
	public class NewsItem : MxAbObject
	{
		// Member variables
		internal MxInteger			m_iNewsItemId;
		/// <summary>
		/// Field length limits are set in Reset, for example up to 100 characters for Headline.
		/// </summary>
		public MxString				Headline;
		public  MxString 			UserContext;
		public MxInteger			LinkType;
		public  MxInteger			Importance;
		public  MxDateTime 			ReleaseDate;
		public  MxString 			KeyWords;
		public  MxString 			Abstract;
		public  MxString 			StoryText;


		// Field, label and object names the class uses: each holds its own name.
		private const string mlan = "mlan";
		private const string melw = "melw";
		private const string mliz = "mliz";
		private const string mljb = "mljb";
		private const string mle = "mle";
		private const string meu = "meu";
		private const string mck = "mck";
		private const string mbp = "mbp";
		private const string mdk = "mdk";
		private const string mbi = "mbi";
		private const string mga = "mga";
		private const string med = "med";
		private const string ozn = "ozn";
		private const string mgr = "mgr";
		private const string mgj = "mgj";
		private const string mgb = "mgb";
		private const string mef = "mef";
		private const string mjc = "mjc";
		private const string mlt = "mlt";
		private const string msq = "msq";
		private const string ljv = "ljv";
		private const string mdt = "mdt";
		private const string ljg = "ljg";

		public NewsItem(): base()
		{
			bool bOkToDispose = false;

			try
			{
				// Reset both creates the fields on first call and clears them later, so a field is
				// only added to FieldList once.
				this.Reset();
				bOkToDispose = true;
			}
			finally
			{
				if (false == bOkToDispose)
					base.Dispose(true);
			}
		}

		private void maReleaseRelease()
		{
		}

		/// <summary>
		/// This method resets all the MX fields to their defaults.
		/// The intrinsic member variables are not changed. This
		/// is equivalent to constructing a new object for the
		/// business object. 
		/// </summary>
		public void Reset()
		{
			// Generate id for this object.
			if (m_iNewsItemId == null)
			{
				// Id range runs from 1 to 1000000; 0 means no id yet, which SetObjectMxFields
				// rejects in update mode.
				m_iNewsItemId = new MxInteger(mlan, (populateFieldLabels? melw : ""), 1, 1000000, false);
				FieldList.Add(m_iNewsItemId);
			}
			else m_iNewsItemId.m_iValue = 0;


			// All defaults are zero for numbers, empty for strings and dates,
			// and false for flags.
			if (Headline == null)
			{
				Headline = new MxString(mliz, (populateFieldLabels? mljb : ""), 0, 100, true);
				FieldList.Add(Headline);
			}
			else Headline.m_sValue = "";

			if (UserContext == null)
			{
				UserContext = new MxString(mle, (populateFieldLabels? meu : ""), 0, 50, true);
				FieldList.Add(UserContext);
			}
			else UserContext.m_sValue = "";

			if ( LinkType == null)
			{
				// LinkType ranges from 1 to 4, matching the cases in GetLinkTypeAsString.
				LinkType = new MxInteger(mck, (populateFieldLabels? mbp : ""), 1, 4, true);
				FieldList.Add(LinkType);
			}
			else LinkType.m_iValue = 0;

			if ( Importance == null)
			{
				Importance = new MxInteger(mdk, (populateFieldLabels? mbi : ""), 0, 5, true);
				FieldList.Add(Importance);
			}
			else Importance.m_iValue = 0;

			if (ReleaseDate == null)
			{
				ReleaseDate = new MxDateTime(mga, (populateFieldLabels? med : ""), false, true);
				FieldList.Add(ReleaseDate);
			}
			else ReleaseDate.ValueNoCheck = "";

			if ( KeyWords == null)
			{
				KeyWords = new MxString(ozn, (populateFieldLabels? mgr : ""), 0, 1000, true);
				FieldList.Add(KeyWords);
			}
			else KeyWords.m_sValue = "";

			if ( Abstract == null)
			{
				Abstract = new MxString(mgj, (populateFieldLabels? mgb : ""), 0, 1000, true);
				FieldList.Add(Abstract);
			}
			else Abstract.m_sValue = "";

			if ( StoryText == null)
			{
				// StoryText must hold at least 1 character, so an empty story is replaced by its
				// default before saving.
				StoryText = new MxString(mef, (populateFieldLabels? mjc : ""), 1, 9214, true);
				FieldList.Add(StoryText);
			}
			else StoryText.m_sValue = ""; 

			// Mandatory fields:
			StoryText.m_bMandatory = true; 

			// Set default combo values
			Importance.SetDefault(3);

			// Set the option list id's & exclusive flag.
			int optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_NEWS_LINKTYPE);
			// Exclusive means only values from this option list are accepted.
			LinkType.m_iOptionListId = optionListId;
			LinkType.m_bOptionListExclusive = true;

			// Setup object key.
			SetObjectKeyProps();
		}


		/// <summary>
		/// Read data in to this object from the Valraria Object.
		/// The Valraria object has been aquired and the correct
		/// record positioned in memory. This method simply reads
		/// the records contents and copies them to this object.
		/// </summary>
		/// <param name="pNewsItemAccess"></param>
		/// <returns></returns>
		internal Boolean ReadProps(BridaTix.INewsItem pNewsItemAccess)
		{
			// Reading overwrites every field, then rebuilds the key so it matches the id just
			// read.
			m_iNewsItemId.m_iValue						= pNewsItemAccess.News_Item_ID;

			Headline.m_sValue							= pNewsItemAccess.Headline;
			UserContext.m_sValue						= pNewsItemAccess.User_Context;
			LinkType.m_iValue							= pNewsItemAccess.Link_Type;
 			Importance.m_iValue							= pNewsItemAccess.Importance;
			ReleaseDate.FullDateValueNoCheck			= pNewsItemAccess.Release_Date;
			KeyWords.m_sValue							= pNewsItemAccess.KeyWords;
			Abstract.m_sValue							= pNewsItemAccess.Abstract;
			StoryText.m_sValue							= pNewsItemAccess.Story_Text;
			
			// Setup object key.
			SetObjectKeyProps(); 

			return true;
		}

		/// <summary>
		/// SetObjectMxFields is a virtual method that is overridden by business
		/// objects. There are fields common too all objects which has been abstracted.
		/// The remaining "per object" fields are setup in the derived method.
		/// </summary>
		/// <param name="pNewsItemAccess"></param>
		/// <param name="bInsertMode"></param>
		/// <param name="bIsPropValueValidForServer"></param>
		/// <returns></returns>
		internal virtual Boolean SetObjectMxFields(BridaTix.INewsItem pNewsItemAccess, Boolean bInsertMode, ref Boolean bIsPropValueValidForServer)
		{
			// Applies the default before the comparisons, so an empty story is sent as its default
			// value.
			if (0 == StoryText.m_sValue.Length)
				StoryText.ApplyDefault();

			// Becomes true only when some field differs from the access object; Update sends
			// nothing when it stays false.
			bIsPropValueValidForServer = false;

			// In update mode the primary key must be set.
			if (false == bInsertMode)
			{
				// An update without an id cannot target a record; returning false makes the caller
				// throw MxSaveObjectPropsException.
				if (0 == m_iNewsItemId.m_iValue)
					return false;

				if (pNewsItemAccess.News_Item_ID != m_iNewsItemId.m_iValue)
				{
					pNewsItemAccess.News_Item_ID	= m_iNewsItemId.m_iValue;
					bIsPropValueValidForServer		= true;
				}
			}

			if (pNewsItemAccess.Headline != Headline.m_sValue)
			{
				pNewsItemAccess.Headline 	= Headline.m_sValue; 
				bIsPropValueValidForServer	= true;
			}

			if (pNewsItemAccess.User_Context != UserContext.m_sValue)
			{
				pNewsItemAccess.User_Context	= UserContext.m_sValue;
				bIsPropValueValidForServer		= true;
			}

			if (pNewsItemAccess.Link_Type != LinkType.m_iValue)
			{
				pNewsItemAccess.Link_Type 		= LinkType.m_iValue;
				bIsPropValueValidForServer		= true;
			}

			if (pNewsItemAccess.Importance != Importance.m_iValue)
			{
				pNewsItemAccess.Importance 		= Importance.m_iValue;
				bIsPropValueValidForServer		= true;
			}

			if (pNewsItemAccess.Release_Date != ReleaseDate.Value)
			{
				pNewsItemAccess.Release_Date 	= ReleaseDate.Value;
				bIsPropValueValidForServer		= true;
			}

			if (pNewsItemAccess.KeyWords != KeyWords.m_sValue)
			{
				pNewsItemAccess.KeyWords 	= KeyWords.m_sValue;
				bIsPropValueValidForServer	= true;
			}

			if (pNewsItemAccess.Abstract != Abstract.m_sValue)
			{
				pNewsItemAccess.Abstract 	= Abstract.m_sValue;
				bIsPropValueValidForServer	= true;
			}

			if (pNewsItemAccess.Story_Text != StoryText.m_sValue)
			{
				pNewsItemAccess.Story_Text 	= StoryText.m_sValue;
				bIsPropValueValidForServer	= true;
			}

			// Same comparison as the earlier release-date check; after that assignment it finds no
			// difference.
			if (pNewsItemAccess.Release_Date != ReleaseDate.Value)
			{
				pNewsItemAccess.Release_Date 	= ReleaseDate.Value;
				bIsPropValueValidForServer		= true;
			}

			// No issues.
			return true;
		}


		/// <summary>
		/// This method sets the object key internal object key properties to their
		/// default values. The keys are used by SetObjectKeyMxFields() to set the
		/// Valraria key fields. In example, the business object id would set.
		/// It would be used in a object Delete or Update operation.
		/// </summary>
		internal void SetObjectKeyProps()
		{
			m_key.ObjectName = mlt;
			// The key value is the id as text, so an unsaved object carries a key for id 0.
			m_key.Value = m_iNewsItemId.ToString();
		}

		/// <summary>
		/// Set the Valraria object keys on the Valraria access object. This typically
		/// called prior to an Insert(), Update(), or Delete() operation.
		/// </summary>
		/// <param name="pNewsItemAccess"></param>
		internal void SetObjectKeyMxFields(ref BridaTix.INewsItem pNewsItemAccess)
		{
			SetObjectKeyMxFieldsFromKeyString(ref pNewsItemAccess, m_key.ToString());
		}

		/// <summary>
		/// A static method to update a Valraria business object with the given key.
		/// </summary>
		/// <param name="pNewsItemAccess"></param>
		/// <param name="sKey"></param>
		internal static void SetObjectKeyMxFieldsFromKeyString(ref BridaTix.INewsItem pNewsItemAccess, String sKey)
		{
			int	id;
			MxKey k = new MxKey(sKey);

			if (true == k.IsForObject(mlt))
			{
				id = Convert.ToInt32(k.Value);
				// An id of 0 or below is not written, leaving the id field on the access object
				// unchanged.
				if (0 < id)
				{
					pNewsItemAccess.News_Item_ID = id;
				}
			}
			else
				throw new MxKeyTypeException(sKey); 
		}

		/// <summary>
		/// Polymorphic method used in creating the object given an arbitary key.
		/// Given a key string properly formatted, SetObjectKeyProps can setup the object keys.
		/// </summary>
		/// <param name="sKey"></param>
		public override void ResetKey(String sKey)
		{
			int	id;
			MxKey k = new MxKey(sKey);

			if (true == k.IsForObject(mlt))
			{
				// Throws if the key value is not a number; unlike the static setter, 0 and
				// negative ids are accepted here.
				id = Convert.ToInt32(k.Value);
				m_iNewsItemId.m_iValue = id;
			}
			else
				throw new MxKeyTypeException(sKey); 

			this.SetObjectKeyProps();
		}

		/// <summary>
		/// Static helper method for displaying LinkType field.
		/// </summary>
		/// <param name="iSelection"></param>
		/// <returns></returns>
		internal static String GetLinkTypeAsString(int iSelection)
		{
			String strLinkType = "";

			switch (iSelection)
			{
				case 1:
					strLinkType = msq;
					break;

				case 2:
					strLinkType = ljv;
					break;

				case 3:
					strLinkType = mdt;
					break;

				case 4:
					strLinkType = ljg;
					break;

				// Values outside 1 to 4 return an empty string.
				default:
					break;
			}

			return strLinkType;
		}



		/// <summary>
		/// Dispose of this access object and any resources held, including
		/// any native COM objects held. This method was added so code could
		/// force the clean up of native COM objects. This method must remain
		/// "protected" so no consumer can access it by mistake. Marshal.ReleaseComObject
		/// has it's own "Dispose" method of the same name. We don't want to
		/// "override" that by accident. So code which wishes to force the
		/// clean up of the native COM objects must cast this to type "IDisposable"
		/// and then call the dispose method.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (true == disposing)
			{
				try
				{
					maReleaseRelease();
				}
				finally
				{
					// Do this after ours so any exceptions
					// raised from above are naturally tunneled through.
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
