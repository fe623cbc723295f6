using System;
using System.Collections;
using System.Data.Odbc;
using System.Collections.Generic;
using Valraria.SharedUtilities;
using BridaTix;

using MimeKit;
using Dart.Mail;

using ServerLib;


namespace Valraria.Data
{
	/// <summary>
	/// Summary description for Attachement.
	/// </summary>
	[Serializable()]
	public class Attachment : MxAbObject
	{
		// This is the name of the field that needs to be considered the key
		// of this particular table.
		private MxString AttachmentId;
		private MxInteger AttachmentNumber;
		public MxString Filename;
		public MxString CID; //content id

		/// <remarks>
		/// This is the MemoryStream Object that contains all of the data
		/// that will be retrieved from the database when using the
		/// GetAttachment function.  Allows us to stream back in a binary manner
		/// by grabbing the pieces of the Memory Stream as we see fit.
		/// </remarks> 
		public System.IO.MemoryStream Data;

		// The constructor
		public Attachment()
		{
			// If Reset throws, the partly built attachment is disposed before the exception is
			// passed on.
			try
			{
				Reset();
			}
			catch
			{
				this.Dispose();
				throw;
			}
			//FieldLabels have been populated in reset
		}


        #region dispose/finalize

        private void clean_up()
		{
		}
		

		/// <summary>
		/// Resets the object to its 'empty' state, creating the fields
		/// that do not exist yet.
		/// </summary>
		public void Reset()
		{
			string sLabel;

			// As in Email, each field is created and added to FieldList only on the first reset;
			// later resets just clear the value.
			if (AttachmentId == null)
			{
				sLabel = ServerLib.Msg.get_LDS("Table_Attachment") + ServerLib.Msg.get_LDS("Field_Id");
				AttachmentId = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 23, true);
				FieldList.Add(AttachmentId);
			}
			else
			{
				AttachmentId.m_sValue = "";
			}

			if (AttachmentNumber == null)
			{
				sLabel = ServerLib.Msg.get_LDS("Table_Attachment") + ServerLib.Msg.get_LDS("Field_Number");
				AttachmentNumber = new MxInteger(sLabel, populateFieldLabels ? sLabel : "", 0, 999999, true);
				FieldList.Add(AttachmentNumber);
			}
			else
			{
				AttachmentNumber.m_iValue = 0;
			}

			if (Filename == null)
			{
				sLabel = ServerLib.Msg.get_LDS("Field_FileName");
				Filename = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 255, true);
				FieldList.Add(Filename);
			}
			else
			{
				Filename.m_sValue = "";
			}

			// The 512 limit on CID is wider than the other string fields because it holds a
			// content id.
			if (CID == null)
			{
				sLabel = Msg.get_LDS("Table_Attachment") + Msg.get_LDS("Label_CID");
				CID = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 512, true);
				FieldList.Add(CID);
			}
			else
			{
				CID.m_sValue = "";
			}

			// Initialize the datastream.
			this.Data = new System.IO.MemoryStream();

			StandardizeFields();
			
			return;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Do the things that must be done to clean up this item
					clean_up();
					// Free the managed objects held by this item
					// free the unmanaged resources held by this item.
					// THESE LINES OF CODE MUST EXIST IN THIS ORDER!
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}

        #endregion

        #region private & protected methods

        /// <summary>
		/// Copies the attachment info from a library item.
		/// </summary>
		/// <param name="pILibrary"></param>
		/// <returns></returns>
		internal bool GetFields(BridaTix.ILibrary pILibrary)
		{
			// The library item's id, number and name become the attachment's id, number and file
			// name; Data and CID are not touched here.
			AttachmentId.m_sValue = pILibrary.Item_Id;
			AttachmentNumber.m_iValue = pILibrary.Item_Number;
			Filename.m_sValue = pILibrary.Name;

			// make sure that the string values are all trimmed and lowered before validation
			// if they need to be
			StandardizeFields();

			return true;
		}

		internal virtual bool Object2Interface(BridaTix.ILibrary pILibrary, bool bValidate, ref bool bUnequal)
		{
			bUnequal = false;
			// This copies nothing and always returns false, so callers must not take it to mean a
			// successful write.
			return false;
		}


		internal void GetAttachmentFields(ref BridaTix.ILibrary pILibrary)
		{
		}

		/// <summary>
		/// This method implements standardizing the field data for fields that need it.
		/// </summary>
		internal void StandardizeFields()
		{

		}

		internal static void PopulateInterface(ref BridaTix.ILibrary pILibrary, String sKey)
		{
		}

        public override void ResetKey(string sKey)
		{
		}

        #endregion
    }

    /// <summary>
	/// Summary description for AttachmentList.
	/// </summary>
	[Serializable()]
	public class AttachmentList : System.Collections.CollectionBase, System.IDisposable
	{
		#region initialization & dispose		
		
		public AttachmentList() : base()
		{
		}
		
		// Frees the resources tied up by this class
		void clean_up()
		{
		}

		protected virtual void Dispose(bool bExplicit)
		{
			if(bExplicit)
				clean_up();
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		#endregion

		#region standard List<
		
		public Int32 Add(Attachment pAttachment)
		{
			return List.Add(pAttachment);
		}

		public void Remove(int iIndex)
		{
			// Check to see if there is a 'Attachment' at the supplied index.
			if (iIndex >= 0 && iIndex <= Count - 1)
			{
				List.RemoveAt(iIndex);
			}
			else
			{
				throw new OverflowException();
			}

		}
		
		public void Insert(int index, Attachment value)
		{
				List.Insert(index, value);
		}
		
		public void SetItem(int index, Attachment value)
		{
			List[index] = value;
		}
		#endregion

		//method
		public Attachment GetItem(string sKey)
		{
			Attachment item;
			// Matching is by exact, case-sensitive comparison on m_key; the first match is
			// returned, and a missing key throws.
			for (int i=0; i<List.Count && i< this.Count; i++)
			{
				item = List[i] as Attachment;
				if( 0 == item.m_key.ToString().CompareTo(sKey))
				{
					return item;
				}
			}
			throw new MxFindObjectException(sKey);
		}

		#region properties
				

		//property
		public Attachment this[string sKey]
		{
			get
			{
				for (int i=0; i< List.Count && i< this.Count; i++)
				{
					Attachment item = List[i] as Attachment;
					if (0 == item.m_key.ToString().CompareTo(sKey))
					{
						return item;
					}
				}
				throw new MxFindObjectException(sKey);
			}
		}

		//property
		public Attachment this[int index]
		{
			get{
				return ((Attachment)List[index]);
			}
			set{
				List[index] = value;
			}
		}
		#endregion
	}
}
