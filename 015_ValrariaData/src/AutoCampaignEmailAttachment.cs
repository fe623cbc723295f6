/*
 * Represents a campaign e-mail attachment tied to a live object. Besides the Library fields, it
 * keeps a live-object number and id, a path, an e-mail status and an embedded flag. Reset,
 * ResetKey and __UpdateFrom9_ILibrary each end in SetKey, so m_key follows the live-object and
 * file identity, and the static __MakeICampaignEmailAttachment overloads read such a key back into
 * an interface object. __UpdateFrom9_ILibrary and __SaveTo9_ILibrary move the same fields between
 * this object and an ICampaignEmailAttachment in opposite directions. The static helpers pull img
 * tags out of HTML and the src value out of one tag.
 */
using System;
using System.Collections;
using BridaTix;
using MaConfigLib;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for AutoCampaignEmailAttachment.
	/// </summary>
	public class AutoCampaignEmailAttachment : Library
	{
		// internal member variables
        internal int m_liveObjId, m_liveObjNumber;
		/// <summary>
		/// True for an attachment embedded in the message body. ResetKey turns it into file number
		/// 1 (0 otherwise), and __UpdateFrom9_ILibrary derives it back from a file number above 0.
		/// </summary>
		internal bool m_bEmbedded;

		// public member variables
        public MxString PathName;
        public MxString EmailStatus;

        /// <summary>
        /// Exposes the inherited Name field, so FileName and Name are the same object.
        /// </summary>
        public MxString FileName
        {
            get {return this.Name;}
        }

		/// <summary>
		/// The base Library constructor has already run Reset through this override, creating
		/// PathName and EmailStatus. This second Reset runs after m_bEmbedded is set and clears
		/// those values. On failure the partly built object is disposed before the exception goes
		/// on.
		/// </summary>
		public AutoCampaignEmailAttachment(bool embedded)
		{
			try
			{
				m_bEmbedded = embedded;
				Reset();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		public AutoCampaignEmailAttachment()
		{
			try
			{
				Reset();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		#region Public Methods
		/// <summary>
		/// The null checks make this safe to call repeatedly: the first call creates each field and
		/// adds it to FieldList once, and later calls only clear the values.
		/// </summary>
		public override void Reset()
		{
			base.Reset ();

			m_liveObjId = 0;
            m_liveObjNumber = 0;

			if (null == PathName)
			{
				PathName = new MxString( Dictionaries.Names.PathName, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel: "", 0, 256, true);
				FieldList.Add(PathName);
			}
			else
				PathName.m_sValue = "";

			if (null == EmailStatus)
			{
                EmailStatus = new MxString(Dictionaries.Names.EmailStatus, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, 15, true);
				FieldList.Add(EmailStatus);
			}
			else
				EmailStatus.m_sValue = "";

			m_itemType = 0;

			// SetKey runs again because base.Reset already built the key through this override
			// before the live-object values were zeroed here.
			SetKey();
		}

		/// <summary>
		/// Reads only the first two key values, the live-object number then the id. Any file part
		/// in keyStr is dropped and replaced by a null file id and a file number taken from the
		/// embedded flag. An empty keyStr zeroes both live-object values; a null one fails on
		/// Length.
		/// </summary>
		public override void ResetKey(string keyStr)
		{
			if (0 < keyStr.Length)
			{
				MxKey mxkKey = new MxKey(keyStr);

				m_liveObjNumber = Convert.ToInt32(mxkKey.Value1);
				m_liveObjId = Convert.ToInt32(mxkKey.Value2);
			}
			else
			{
				m_liveObjNumber = 0;
				m_liveObjId = 0;
			}

			m_sID = null;
			m_sNumber = m_bEmbedded ? 1 : 0;
			SetKey();
		}
		#endregion

		#region Static Helpers
		/// <summary>
		/// Returns the quoted src value of one tag, or an empty string when no blank-preceded src
		/// outside quotes has a closing quote. Example: &lt;img src="a.png"&gt; becomes &lt;img
		/// src="a.png" plus a trailing blank; the blank at 4 precedes src at 5, the value starts at
		/// 10 and the next quote is at 15, so Substring(10, 5) gives a.png.
		/// </summary>
		public static String GetSrcPropertyFromImageTag(String imageTag)
		{
			String src = "";
			bool bInQuotes = false;

			String tmpStr = imageTag.Replace("/ ", " ").Replace("\\ ", " ").Replace("/>", " ").Replace(Convert.ToString(MxKey.MULTIPLE_KEY_DELIMITER), " ").Replace(">", " ");

			int iSrcEnd;
			for (int i = 0; i < tmpStr.Length; i++)
			{
				if (tmpStr[i] == '"') 
				{					
					// Toggling on each quote means a blank followed by src inside another
					// attribute's value is not taken.
					bInQuotes = !bInQuotes;
				}
				else if (!bInQuotes)	// outside of the quotes, increment the page var.
				{
					// Only a "src" just after this blank, outside quotes, counts; IndexOf starting at
					// i + 1 returns i + 1 only when the match begins there.
					if (tmpStr[i] == ' ' && i + 6 <= tmpStr.Length && i + 1 == tmpStr.IndexOf("src", i + 1, StringComparison.InvariantCultureIgnoreCase))
					{
						// The value starts 6 characters past i, skipping the text before it, and
						// ends at the next closing quote.
						iSrcEnd = tmpStr.IndexOf("\"", i + 6);
						// With no closing quote after the value, the scan carries on to later
						// characters.
						if (-1 < iSrcEnd)
						{
							// The fixed offset assumes src is directly followed by =" with no
							// blanks around the equals sign.
							src = tmpStr.Substring((i + 6), iSrcEnd - i - 6);
							break;
						}
					}

				}
			}

			return src;
		}

		/// <summary>
		/// Collects each &lt;img tag, matched case-insensitively and in document order, as a
		/// substring running through its closing '&gt;'. A '&gt;' inside double quotes does not end
		/// the tag, so &lt;img alt="a&gt;b"&gt; is kept whole.
		/// </summary>
		public static ArrayList GetImageTags(String html)
		{
			ArrayList imageCols = new ArrayList();

			for (int pos = 0; pos < html.Length; pos++)
			{
				// When no further tag exists this returns -1, and the loop only advances pos to
				// the end.
				int strtTag = html.IndexOf("<img", pos, StringComparison.InvariantCultureIgnoreCase);

				if (strtTag > -1)
				{
					bool bInQuotes = false;
					int ii;
					for (ii = strtTag; ii < html.Length; ii++)
					{
						if (html[ii] == '"')
						{						
							bInQuotes = !bInQuotes;
						}
						else if (!bInQuotes)	// outside of the quotes, increment the page var.
						{
							if (html[ii] == '>')
							{
								imageCols.Add(html.Substring(strtTag, ii - strtTag + 1));
								// The loop's pos++ then resumes just past the '>', so collected
								// tags never overlap.
								pos = ii;
								break;
							}
						}
					}

					// No closing '>' was found outside quotes: skip past this <img start only, so
					// a later tag can still be found; the unfinished text is not added.
					if (ii == html.Length)
					{
						pos = strtTag + 1;
					}
				}
			}
			return imageCols;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Non-empty only when a file id is set and the file number is above 0, the same number
		/// test __UpdateFrom9_ILibrary uses for m_bEmbedded. For example, id F7 with number 1
		/// yields F71.
		/// </summary>
		public string ContentId
		{
			get 
			{
				String cid = "";

				if ((null != m_sID) && (0 < m_sNumber)) 
				{
					cid = m_sID.ToString() + Convert.ToString(m_sNumber);
				}
				return cid;
			}
		}
		public bool IsEmbedded
		{
			get {return m_bEmbedded;}
		}
		#endregion

		#region internal methods
		/// <summary>
		/// Lists the live-object number and id, then the file id and number, in the order the
		/// static __MakeICampaignEmailAttachment reads them as Value1 to Value4.
		/// </summary>
		internal override void SetKey()
		{
			m_key.ObjectName = Dictionaries.Iso.LiveObject.ToString();

			m_key.Value = m_liveObjNumber + MxKey.MULTIPLE_KEY_DELIMITER +
				m_liveObjId + MxKey.MULTIPLE_KEY_DELIMITER +
				m_sID + MxKey.MULTIPLE_KEY_DELIMITER + m_sNumber;
		}

		internal void __MakeICampaignEmailAttachment(ref ICampaignEmailAttachment ip)
		{
            __MakeICampaignEmailAttachment(ref ip, m_key.ToString());
		}

		/// <summary>
		/// Accepts live-object or file keys and fills only the item id and number from the third
		/// and fourth values, plus item type 0. Without a third value, ip is left as it is. Any
		/// other object name throws MxKeyTypeException.
		/// </summary>
		internal static void __MakeICampaignEmailAttachment(ref ILibrary ip, string fileKeyStr)
		{
			MxKey key = new MxKey(fileKeyStr);

			if (key.IsForObject(Dictionaries.Iso.LiveObject.ToString()) || key.IsForObject(Dictionaries.Names.File))
			{
				if (!String.IsNullOrEmpty(key.Value3))
				{
					ip.Item_Id = key.Value3.ToString();
					ip.Item_Number = Convert.ToInt32(key.Value4);
					ip.Item_Type = 0;
				}
			}
			else
			{
				throw new MxKeyTypeException(fileKeyStr);
			}
		}

        /// <summary>
        /// Value1 and Value2 always go to ActID and ProgID; the file id and number follow only when
        /// a third value exists.
        /// </summary>
        internal static void __MakeICampaignEmailAttachment(ref ICampaignEmailAttachment ip, string fileKeyStr)
        {
            MxKey key = new MxKey(fileKeyStr);

            if (key.IsForObject(Dictionaries.Iso.LiveObject.ToString()) || key.IsForObject(Dictionaries.Names.File))
            {
                ip.ActID = Convert.ToInt32(key.Value1);

                ip.ProgID = Convert.ToInt32(key.Value2);

                if (!String.IsNullOrEmpty(key.Value3))
                {
                    ip.FileId = key.Value3.ToString();

                    ip.FileNumber = Convert.ToInt32(key.Value4);
                }
            }
            else
            {
                throw new MxKeyTypeException(fileKeyStr);
            }
        }

		/// <summary>
		/// Uses the same mapping as the static reader: ActID feeds the live-object number and
		/// ProgID the live-object id. Extension, Description and the other Library fields are left
		/// untouched.
		/// </summary>
		internal virtual bool __UpdateFrom9_ILibrary(ICampaignEmailAttachment a_ocICampaignEmailAttachment)
		{
			m_liveObjId = a_ocICampaignEmailAttachment.ProgID;

			m_liveObjNumber = a_ocICampaignEmailAttachment.ActID;

			PathName.m_sValue = a_ocICampaignEmailAttachment.PathName;

			Name.m_sValue = a_ocICampaignEmailAttachment.FileName;

			EmailStatus.m_sValue = a_ocICampaignEmailAttachment.Status;

            m_sID = a_ocICampaignEmailAttachment.FileId;

			m_sNumber = a_ocICampaignEmailAttachment.FileNumber;

			// The embedded flag is derived rather than read: a file number of 2 makes it true, 0
			// makes it false.
			m_bEmbedded = (0 < m_sNumber);

            SetKey();

			return true;
		}

		/// <summary>
		/// Returns false and writes nothing when adding is not requested and both live-object
		/// values are 0. Otherwise each of the seven fields is written only when FieldPublicEqual
		/// returns true for it, with a_bIsChanged, cleared first, passed to every such call, and
		/// the method returns true.
		/// </summary>
		internal virtual bool __SaveTo9_ILibrary(ICampaignEmailAttachment a_ocICampaignEmailAttachment,
			bool a_bAlsoAddIfNoChildObject, ref bool a_bIsChanged)
		{
			a_bIsChanged = false;

			if (!a_bAlsoAddIfNoChildObject && 0 == m_liveObjId && 0 == m_liveObjNumber)
				return false;

			if (FieldPublicEqual(a_ocICampaignEmailAttachment.ProgID, m_liveObjId, ref a_bIsChanged))
			{
				a_ocICampaignEmailAttachment.ProgID = m_liveObjId;
			}

			if (FieldPublicEqual(a_ocICampaignEmailAttachment.ActID, m_liveObjNumber, ref a_bIsChanged))
			{
				a_ocICampaignEmailAttachment.ActID = m_liveObjNumber;
			}

			string sPathName = PathName.m_sValue;
			if (FieldPublicEqual(a_ocICampaignEmailAttachment.PathName, sPathName, ref a_bIsChanged))
			{
				a_ocICampaignEmailAttachment.PathName = PathName.m_sValue;
			}

			string sName = Name.m_sValue;
			if (FieldPublicEqual(a_ocICampaignEmailAttachment.FileName, sName, ref a_bIsChanged))
			{
                a_ocICampaignEmailAttachment.FileName = Name.m_sValue;
			}

			string sEmailStatus = EmailStatus.m_sValue;
			if (FieldPublicEqual(a_ocICampaignEmailAttachment.Status, sEmailStatus, ref a_bIsChanged))
			{
				a_ocICampaignEmailAttachment.Status = EmailStatus.m_sValue;
			}

			if (FieldPublicEqual(a_ocICampaignEmailAttachment.FileId, m_sID, ref a_bIsChanged))
			{
				a_ocICampaignEmailAttachment.FileId = m_sID;
			}

			if (FieldPublicEqual(a_ocICampaignEmailAttachment.FileNumber, m_sNumber, ref a_bIsChanged))
			{
				a_ocICampaignEmailAttachment.FileNumber = m_sNumber;
			}

			return true;

		}
		#endregion

	}
}
