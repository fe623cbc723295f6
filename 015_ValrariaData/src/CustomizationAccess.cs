using System;
using System.Runtime.InteropServices;
using Valraria;
using BridaTix;
using System.Diagnostics;

namespace Valraria.Data
{
	///<summary>
	///Accesses [Customization], [Customization String], and [Customization Link] tables.
	///</summary>
	public class CustomizationAccess : MxAbAccess
	{
	
		//data members
		private ICustomization			m_pCustomization;
		private ICustomizationString	m_pCustomizationStr;
		private	ICustomizationLink		m_pCustomizationLink;
		// User_Id of the customization link shared by all users.
		private const string mxc_strSharedUser = "mxc_strSharedUser";
	
	
	
	
		///<summary>
		///The constructor.
		///</summary>
		///<param name="maHost">An <![CDATA[IMaHost]]> COM interface object.</param>
		///<param name="loginString">A string of User ID, database and workgroup names, and password.</param>
		public CustomizationAccess(IMaHost maHost, string loginString)
		{
			// Stays false until every COM object is created, so the finally block releases what
			// was already acquired when any step throws.
			bool	bThrowException = false;
			try		
			{
				InitAbFields(ref maHost, loginString);
			
				m_pCustomization =  maHost.CreateObject(AB.CUSTOMIZATION, loginString) as ICustomization;
				m_pCustomizationStr = maHost.CreateObject(AB.CUSTOMIZATION_STRING, loginString) as ICustomizationString;
				m_pCustomizationLink = maHost.CreateObject(AB.CUSTOMIZATION_LINK, loginString) as ICustomizationLink;

				// Named as a throw flag, but it means the constructor succeeded; setting it last
				// keeps the finally block from disposing a built object.
				bThrowException = true; 						
			}
			finally	//to release all COM interface object if constructor fails
			{
				if(!bThrowException) base.Dispose(true);
			} // try/finally
		}
	
	
	
	
	
		///<summary>
		///Clears and releases all COM interface objects.
		///</summary>	
		private void Cleanup()
		{	
			// Clears each object's filter and field state before releasing it, so no pending
			// selection stays on the COM side.
			m_pCustomization.Clear();
			m_pCustomizationStr.Clear();
			m_pCustomizationLink.Clear();
			MxAccess.ReleaseComObject(m_pCustomization);
			MxAccess.ReleaseComObject(m_pCustomizationStr);	
			MxAccess.ReleaseComObject(m_pCustomizationLink);
		}
	
	
	
	
		///<summary>
		///Inserts a <see cref="Customization"/> object to the [Customization] table.
		///</summary>
		///<param name="customization">A <see cref="Customization"/> object to be inserted.</param>
		public void InsertCustomization(Customization customization)
		{
			try 
			{
				m_pCustomization.Clear();
				bool bTooLong = false;
				if(!customization.PutProperties(m_pCustomization,true, ref bTooLong))
					throw new MxSaveObjectPropsException(); 
			
				if(!m_pCustomization.Insert())
					throw new MxMaAccessInsertException(m_pCustomization.GetLastEventDesc()); 		
			
				// Reads the inserted record back so the caller's object picks up values the insert
				// assigned, such as its new ID and key.
				customization.GetProperties(m_pCustomization);
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch
		}
	
	
	
	
		///<summary>
		///Updates a <see cref="Customization"/> object in the [Customization] table.
		///</summary>
		///<param name="customization">A <see cref="Customization"/> object to be updated.</param>
		public void UpdateCustomization(Customization customization)
		{
			try
			{
				m_pCustomization.Clear();
			
				// Loads the key fields from the key string; Select(1) then finds that single
				// record.
				Customization.SaveObjectKey(m_pCustomization, customization.m_key.ToString());
			
				if(m_pCustomization.Select(1))
				{
					bool bTooLong = false;
					if(!customization.PutProperties(m_pCustomization, false, ref bTooLong))
						throw new MxSaveObjectPropsException(); 
				
					// Records the current user as modifier on every update of a customization.
					m_pCustomization.Modified_By_Id = GetLoggedInUserId();
				
					if(!m_pCustomization.Update())
						throw new MxMaAccessUpdateException(m_pCustomization.GetLastEventDesc()); 
				
					customization.GetProperties(m_pCustomization);
				
					// EndSelect is reached only on success; any throw above leaves the selection
					// open until the next Clear().
					m_pCustomization.EndSelect();
				}
				else									
					throw new MxFindObjectException(); 
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch
		}	




		///<summary>
		///Deletes a [Customization] record.
		///</summary>
		///<param name="customizationKey"><see cref="MxCommon.MxKey"/> string of a item to be deleted.</param>
		public void DeleteCustomization(string customizationKey)
		{
			try 
			{
				MxKey key = new MxKey(customizationKey);
				// The key is disposed right after checking its type, since only the type test is
				// needed from it.
				bool bIsCustomization = key.IsForObject(AB.CUSTOMIZATION);
				((IDisposable)key).Dispose();
							
				if(bIsCustomization)
				{	
					//delete all child records in [Customization String]			
					m_pCustomization.Clear();
					// Fills Customization_Id from the key so the child rows below can be filtered
					// by it.
					Customization.SaveObjectKey(m_pCustomization, customizationKey);
			
					m_pCustomizationStr.Clear();
					m_pCustomizationStr.Customization_Id = m_pCustomization.Customization_Id;
				
					// Select(0) opens a multi-row selection; each Delete() removes the current row
					// and GetNext() moves on, and it stops when no row is left.
					if(m_pCustomizationStr.Select(0))
					{
						do
						{
							if(!m_pCustomizationStr.Delete())
								throw new MxMaAccessDeleteException(); 
						}while(m_pCustomizationStr.GetNext());
					} // if Select()
		
					// Child strings are deleted before the parent row, so no string row is left
					// pointing at a removed customization.
					m_pCustomizationStr.EndSelect();					
				}
				else
					throw new MxKeyTypeException(customizationKey);
				
				//delete from [Customization]
				if(m_pCustomization.Select(1))
				{
					if(!m_pCustomization.Delete())
						throw new MxMaAccessDeleteException(); 
			
					m_pCustomization.EndSelect();						
				} // if Select()
				else
					throw new MxFindObjectException(); 	
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch
		}
		




		///<summary>
		///Inserts a <see cref="CustomizationString"/> object to the [Customization String] table.
		///</summary>
		///<param name="customizationStr">A <see cref="CustomizationString"/> object to be inserted.</param>
		public void InsertCustomizationStr(CustomizationString customizationStr)
		{
			try
			{
				m_pCustomizationStr.Clear();
				bool bTooLong = false;
				if(!customizationStr.PutProperties(m_pCustomizationStr , true, ref bTooLong))
					throw new MxSaveObjectPropsException(); 
		   
				if(!m_pCustomizationStr.Insert())
					throw new MxMaAccessInsertException(m_pCustomizationStr.GetLastEventDesc()); 		
			
				customizationStr.GetProperties(m_pCustomizationStr);
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch
		}
	
	
	
	
		///<summary>
		///Updates a <see cref="CustomizationString"/> object in the [Customization String] table.
		///</summary>
		///<param name="customizationStr">A <see cref="CustomizationString"/> object to be updated.</param>
		public void UpdateCustomizationStr(CustomizationString customizationStr)
		{
			try
			{
				m_pCustomizationStr.Clear();
			
				CustomizationString.SaveObjectKey(m_pCustomizationStr, customizationStr.m_key.ToString());
			
				// Filters on the four identifying columns together with the key, so only a string
				// matching all of them is updated.
				m_pCustomizationStr.Customization_Id = customizationStr.CustomizationId;
				m_pCustomizationStr.Resource_Id = customizationStr.ResourceId;
				m_pCustomizationStr.Customization_Type = customizationStr.CustomizationType;
				m_pCustomizationStr.Default_Value = customizationStr.DefaultValue;
				
				if(m_pCustomizationStr.Select(1))
				{
					System.Diagnostics.Debug.WriteLine(m_pCustomizationStr.Customization_Id + "\n" + 
													   m_pCustomizationStr.Default_Value + "\n" + 
													   m_pCustomizationStr.Value);
					bool bTooLong = false;
					if(!customizationStr.PutProperties(m_pCustomizationStr, false, ref bTooLong))
						throw new MxSaveObjectPropsException(); 
			
					// The modifier ID is set only when Insert reported bTooLong; other updates
					// leave Modified_By_Id unchanged.
					if (bTooLong)
						m_pCustomizationStr.Modified_By_Id = GetLoggedInUserId();			
			
					if(!m_pCustomizationStr.Update())
						throw new MxMaAccessUpdateException(m_pCustomizationStr.GetLastEventDesc()); 		
			
					customizationStr.GetProperties(m_pCustomizationStr);
				
					m_pCustomizationStr.EndSelect();
				}	
				else
					throw new MxFindObjectException();	
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch
		}
		
		
		///<summary>
		///Deletes a <see cref="CustomizationString"/> object in the [Customization String] table.
		///</summary>
		///<param name="customizationStr">A <see cref="CustomizationString"/> object to be deleted in the [Customization String] table.</param>
		public void DeleteCustomizationStr(CustomizationString customizationStr)
		{
			try 
			{
				m_pCustomizationStr.Clear();			
			
				m_pCustomizationStr.Customization_Id = customizationStr.CustomizationId;
				m_pCustomizationStr.Resource_Id = customizationStr.ResourceId;
				m_pCustomizationStr.Customization_Type = customizationStr.CustomizationType;
				m_pCustomizationStr.Default_Value = customizationStr.DefaultValue;
		
				// A missing record is not an error here; the delete is skipped and the method
				// returns quietly.
				if(m_pCustomizationStr.Select(1))
				{			
					if(!m_pCustomizationStr.Delete())
						throw new MxMaAccessDeleteException(); 
			
				} // if Select()
			
				m_pCustomizationStr.EndSelect();	
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch
		}
		

		
		///<summary> 
		///Clears a group of <see cref="CustomizationString"/> objects in the [Customization String] table by <paramref name="customizationId"/>.
		///</summary>
		///<param name="customizationId">An integer of Customization ID.</param>	
		public void ClearCustomizationStr(int customizationId)
		{		
			// Starts at 1 so the outer loop runs at least once; the real count comes from
			// GetTotalRowCount below.
			int iRecordCount = 1;
		
			try 
			{
				// Repeats the select-and-delete pass until the row count for this customization
				// reaches zero, in case one pass leaves rows behind.
				do
				{
					m_pCustomizationStr.Clear();
					m_pCustomizationStr.Customization_Id = customizationId;
		
					if(m_pCustomizationStr.Select(0))
					{
						do
						{
							if(!m_pCustomizationStr.Delete())
								throw new MxMaAccessDeleteException();
						
							iRecordCount ++;
						} while(m_pCustomizationStr.GetNext());
					} // if Select()
				
					m_pCustomizationStr.EndSelect();
		
					// The filter is set again before counting, so the count covers only this
					// customization's rows.
					m_pCustomizationStr.Clear();
					m_pCustomizationStr.Customization_Id = customizationId;				
					if(!m_pCustomizationStr.GetTotalRowCount(out iRecordCount))
					{
						// If the count cannot be read, the loop ends instead of repeating with no
						// bound.
						iRecordCount = 0; //force exit while loop
						break;
					}
				}while(iRecordCount > 0) ;
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch		
		}
		
		///Customization Link
       
		///<summary>
		///Inserts a <see cref="CustomizationLink"/> object to the [Customization Link] table.
		///</summary>
		///<param name="customizationLink">A <see cref="CustomizationLink"/> object to be inserted.</param>
		public void InsertCustomizationLink(CustomizationLink customizationLink)
		{
			try
			{
				m_pCustomizationLink.Clear();
				bool               bTooLong = false;
				if (!customizationLink.PutProperties(m_pCustomizationLink, true, ref bTooLong))
				{
					throw new MxSaveObjectPropsException();
				}

				if (!m_pCustomizationLink.Insert())
				{
					throw new MxMaAccessInsertException(m_pCustomizationLink.GetLastEventDesc());
				}

				customizationLink.GetProperties(m_pCustomizationLink);
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			} // try/catch
		}




		///<summary>
		///Reads [Customization] and builds a <see cref="CustomizationList"/> object. 
		///</summary>
		///
		///<returns>A <see cref="CustomizationList"/> object.</returns> 
		public CustomizationList ReadCustomizationList()
		{
			string                 userId = GetLoggedInUserId();
			// -1 means no link was found; the select below then has no ID filter and returns every
			// customization.
			int                    customizationId = -1;
			CustomizationLinkList  userList = ReadCustomizationLinkList(userId);

			if (userList != null && userList.Count > 0)
			{
				foreach (CustomizationLink link in userList)
				{
					// A link for the current user always overrides; the shared user's link counts
					// only while no ID has been picked yet. With links [user:5, shared:9] the
					// result is 5, and with [shared:9, user:5] it is also 5.
					if (link.UserId == userId)
						customizationId = link.CustomizationId;

					// Fall back to the shared user's customization
					if (link.UserId == mxc_strSharedUser && customizationId == -1)
						customizationId = link.CustomizationId;
				}
			}

			CustomizationList  customizationList = new CustomizationList();

			try
			{
				m_pCustomization.Clear();
				if (customizationId != -1)
					m_pCustomization.Customization_Id = customizationId;
				// Select(0) returns every match, so a single ID filter may still give several
				// rows.
				if (m_pCustomization.Select(0))
				{
					do
					{
						Customization customization = new Customization();

						if (customization.GetProperties(m_pCustomization))
							customizationList.Add(customization);
					} while (m_pCustomization.GetNext());

					m_pCustomization.EndSelect();
				}
				else if (2007 != m_pCustomization.GetLastEventCode())
					throw new MxMaAccessReadException(m_pCustomization.GetLastEventDesc());
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			} // try/catch

			return customizationList;
		}




		///<summary>
		///Reads [Customization Link] and builds a <see cref="CustomizationLinkList"/> object. 
		///</summary>
		///<param name="userId">A string of user ID (<see cref="Customization.UserId"/>).</param>
		///<returns><see cref="CustomizationLinkList"/> object.</returns> 
		public CustomizationLinkList ReadCustomizationLinkList(string userId)
		{
			CustomizationLinkList  customizationLinkList = new CustomizationLinkList();

			try
			{
				m_pCustomizationLink.Clear();
				// A null userId skips the filter and reads every link.
				if(userId != null)
				{
					// Both User_Id values go inside one sub-filter group, so links of either the
					// shared user or the given user are selected.
					m_pCustomizationLink.SubFilterStart(false, false);
		
					m_pCustomizationLink.User_Id = mxc_strSharedUser;
					m_pCustomizationLink.User_Id = userId;
		
					m_pCustomizationLink.SubFilterEnd();						
				} // if UserId

				if (m_pCustomizationLink.Select(0))
				{
					do
					{
						CustomizationLink customizationLink = new CustomizationLink();
						if(customizationLink.GetProperties(m_pCustomizationLink))
							customizationLinkList.Add(customizationLink);
					}while(m_pCustomizationLink.GetNext());
				
					m_pCustomizationLink.EndSelect();				
				} // if Select()
				else if (2007 != m_pCustomizationLink.GetLastEventCode())
					throw new MxMaAccessReadException(m_pCustomizationLink.GetLastEventDesc());
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch

			return customizationLinkList;
		}
		
		
		
		///<summary>
		///Reads [Customization String] and builds a <see cref="CustomizationStringList"/> object. 
		///</summary>
		///<param name="customizationId">An integer of Customization ID (<see cref="CustomizationString.CustomizationId"/>).</param>
		///<param name="customizationType">A string of Customization Type (<see cref="CustomizationString.CustomizationType"/>).
		///If <c>null</c>, reads non-filter version.</param>
		///<returns><see cref="CustomizationStringList"/> object.</returns> 
		public CustomizationStringList ReadCustomizationStrList(int customizationId, string customizationType)
		{			
			CustomizationStringList customizationStrList = new CustomizationStringList();
		
			try
			{				
				m_pCustomizationStr.Clear();
				m_pCustomizationStr.Customization_Id = customizationId;				
				// With a null type the filter is on customization ID alone.
				if(customizationType != null)
					m_pCustomizationStr.Customization_Type = customizationType;
		
				if(m_pCustomizationStr.Select(0))
				{
					do
					{
						CustomizationString customizationStr = new CustomizationString();
						if(customizationStr.GetProperties(m_pCustomizationStr))
							customizationStrList.Add(customizationStr);
					}while(m_pCustomizationStr.GetNext());					
					m_pCustomizationStr.EndSelect();				
				} // if Select()
				else
					if (2007 != m_pCustomizationStr.GetLastEventCode())
						throw new MxMaAccessReadException(m_pCustomizationStr.GetLastEventDesc());
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch

			return customizationStrList;
		}




		///<summary>
		///Retrives a <see cref="Customization"/> object in the specified record of [Customization].
		///</summary>
		///<param name="customizationId">An integer of Customization ID (<see cref="Customization.CustomizationId"/>).</param>
		///<returns>Returns a <see cref="Customization"/> object if found, otherwise returns <c>null</c>.</returns>
		public Customization GetCustomization(int customizationId)
		{
			Customization customization;

			try
			{
				m_pCustomization.Clear();
				m_pCustomization.Customization_Id = customizationId;
			
				// Select(1) looks for one record; when none matches the method returns null and
				// does not throw.
				if(m_pCustomization.Select(1))
				{
					customization = new Customization();  
					customization.GetProperties(m_pCustomization);
					m_pCustomization.EndSelect();
				}
				else
					customization = null;	
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch

			return customization;
		}
		




		///<summary>
		///Retrives a <see cref="CustomizationString"/> object in the specified record of [Customization String].
		///</summary>
		///<param name="customizationId">An integer of Customization ID (<see cref="CustomizationString.CustomizationId"/>)</param>
		///<param name="resourceId">A string of Resource ID (<see cref="CustomizationString.ResourceId"/>).</param>
		///<returns>Returns a <see cref="CustomizationString"/> object if found, otherwise returns <c>null</c>.</returns>
		public CustomizationString GetCustomizationStr(int customizationId, string resourceId)
		{
			CustomizationString customizationStr;

			try
			{
				m_pCustomizationStr.Clear();
				m_pCustomizationStr.Customization_Id = customizationId;				
				m_pCustomizationStr.Resource_Id = resourceId;
			
				if(m_pCustomizationStr.Select(1))
				{
					customizationStr = new CustomizationString();  
					customizationStr.GetProperties(m_pCustomizationStr);
					m_pCustomizationStr.EndSelect();
				}
				else
					customizationStr = null;	
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString()); 
			} // try/catch

			return customizationStr;
		}
		




		///<summary>
		///The un-constructor. It is used to release all COM interfaces in this class.
		///</summary>
		///<param name="disposing"> If you do not call Dispose()explicitly, your resources (including COM 
		///interface) will not be freed.</param>
		protected override void Dispose(bool disposing)
		{
			// Only explicit disposal touches the COM objects; the finalizer path skips Cleanup and
			// only calls the base.
			if(disposing)
			{
				try	
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(true);
				} // try/finally
			}
			else 
				base.Dispose(false);		
		}
	}
}
