using System;
using System.Collections;
using BridaTix;
using MaConfigLib;

namespace Valraria.Data
{
	/*==========================================================*/
	/// The CampaignMessage class is an abstract base subclass of the 
	/// Library class for the message library items.
	/*==========================================================*/
	public abstract class CampaignMessage : Library
	{
		public CampaignMessage()
		{
		}
	}


    /*==========================================================*/
    /// The MessageBodyTemplate class is a subclass of the CampaignMessage class.
    /*==========================================================*/
    public class MessageBodyTemplate : CampaignMessage
    {
        public MxString TemplateDescription;


        public MessageBodyTemplate()
        {
            try
            {
                // The base constructor has already run Reset, so only the item type is set here.
                m_itemType = 3;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }


        public override void Reset()
        {
            base.Reset();

            // Adds the template description field after the base fields, keeping the same
            // create-once, clear-after pattern.
            if (null == TemplateDescription)
            {
                TemplateDescription = new MxString(Dictionaries.Names.TemplateDescription, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, 2047, true);
                FieldList.Add(TemplateDescription);
            }
            else
                TemplateDescription.m_sValue = "";
        }


        // Compare function for sorting function.
		internal static int CompareMsgBody(MessageBodyTemplate mbpMessageBodyTemplate1, MessageBodyTemplate mbpMessageBodyTemplate2)
		{
			// Just to see if the mbpMessageBodyTemplate1 argument is null
			if (null == mbpMessageBodyTemplate1)  // for a null object
			{
				// Two nulls compare as equal; a null with a non-null gives ~0, which is -1, so
				// nulls sort first.
				int iValueResult = 0;
				if (null != mbpMessageBodyTemplate2)
				{
					iValueResult = ~iValueResult;
				}
				return iValueResult;
			}

			// Just to see if the mbpMessageBodyTemplate2 argument is null
			if (null == mbpMessageBodyTemplate2)
			{
				return 1;
			}

			// Non-null templates sort by name with String.Compare in the current culture.
			return String.Compare(mbpMessageBodyTemplate1.Name.m_sValue, mbpMessageBodyTemplate2.Name.m_sValue);
		}
    }   // end of MessageBodyTemplate class


    /*==========================================================*/
    /// The MessageBodyItem class is the library item holding
    /// a message body.
    /*==========================================================*/
    public class MessageBodyItem : CampaignMessage
    {
        public MessageBodyItem(CampaignMessage msgTemp)
        {
            try
            {
                // Item type 1 is set before CopyFrom, which does not copy the type, so the copy
                // always stays a message body.
                m_itemType = 1;

                CopyFrom(msgTemp);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }


        public MessageBodyItem()
        {
            try
            {
                m_itemType = 1;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
    }//end of MessageBodyItem


    /*==========================================================*/
    /// The MessageBodyTemplateList is a collection of
    /// MessageBodyTemplate objects.
    /*==========================================================*/
    public class MessageBodyTemplateList : CollectionBase, IDisposable
    {
        public MessageBodyTemplateList()
        {
        }

        private void _ReleaseResources()
        {
        }

        public int Add(MessageBodyTemplate pMessageBodyTemplate)
        {
            return List.Add(pMessageBodyTemplate);
        }

        public void Remove(int iIndex)
        {
            // Check to see if there is a MessageBodyTemplate at the supplied index.
            if (iIndex < 0 || iIndex > Count - 1)
            {
                // An index outside 0 to Count-1 raises OverflowException instead of
                // ArgumentOutOfRangeException.
                throw new System.OverflowException("IndexOutOfBounds");
            }
            else
            {
                List.RemoveAt(iIndex);
            }
        }

        public void Insert(int index, MessageBodyTemplate value)
        {
            // Insert a sample item in the collection list.
            List.Insert(index, value);
        }

        // Modifies an element
        public void SetItem(int index, MessageBodyTemplate value)
        {
            // Set a new value for the sample.
            List[index] = value;
        }

        // Get an element by key  return an object reference not type
        public MessageBodyTemplate GetItem(string sKey)
        {
            for (int iIndex = 0; iIndex < List.Count; iIndex++)
            {
                MessageBodyTemplate mbpItem = List[iIndex] as MessageBodyTemplate;
                // Matching uses the full key string with an ordinal compare; a null sKey throws
                // NullReferenceException.
                if (sKey.CompareTo(mbpItem.m_key.ToString()) == 0)
                {
                    return mbpItem;
                }
            }

            // A key that is not found raises an exception instead of returning null.
            throw new MxFindObjectException(sKey);

        }

        // Get an element by key  return an object reference not type
        public MessageBodyTemplate this[string sKey]
        {
            get
            {
                for (int iIndex = 0; iIndex < List.Count; iIndex++)
                {
                    MessageBodyTemplate mbpItem = List[iIndex] as MessageBodyTemplate;
                    if (sKey.CompareTo(mbpItem.m_key.ToString()) == 0)
                    {
                        return mbpItem;
                    }
                }

                throw new MxFindObjectException (sKey);
            }
        }

        // Must treat form struct as an array not List
        public MessageBodyTemplate this[int index]
        {
            get
            {
                return List[index] as MessageBodyTemplate;
            }
            set
            {
                List[index] = value;
            }
        }

        protected virtual void Dispose(bool bDisposing)
        {
            // release the resources
            if (bDisposing)
            {
                _ReleaseResources();
            }
        }

        // Disposes the Object.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
