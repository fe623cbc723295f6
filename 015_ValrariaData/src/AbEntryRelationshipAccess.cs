using System;
using System.Collections.Generic;
using BridaTix;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
    /// <summary>
    /// Provides access to manage relationships between address book entries (Opportunities, Contacts, Client 360s).
    /// Inherits from <see cref="MxAbAccess"/>.
    /// </summary>
    public class AbEntryRelationshipAccess : MxAbAccess
    {
        IUDFDefsTbl myUdfDef;
        IUDFValuesTbl myUdfValueAcc;
        IOppLink myOppLinkAcc;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pMaHost">The first step you should do is to log your program to the host. The method to use is <see cref="O:BridaTix.MaHostClass.LogIn"/>.
        /// It takes several parameters, but the property to pay attention to is sLoginString. Between this constructor and the Host is the Data Access layer. Think of <see cref="O:Valraria.Data.MxAbAccess.MxAbAccess"/> as a compact CRUD tool for a single <see cref="O:Valraria.Data.MxAbObject.MxAbObject"/>. One could choose to create the classes requierd in this constructor and pass around a reference.
        /// </param>
        /// <param name="sLoginString">Login details containing database name, server, login ID, password, and authentication settings.</param>
        public AbEntryRelationshipAccess(IMaHost pMaHost, string sLoginString)
        {
            // The flag is set only after all three COM objects are created, so any failure in
            // between leaves it false and the finally block releases the base resources before the
            // exception leaves the constructor.
            bool bSuccess = false;
            try
            {
                myUdfValueAcc = pMaHost.CreateObject("MAAccess.UDFValuesTbl", sLoginString) as IUDFValuesTbl;
                myUdfDef = pMaHost.CreateObject("MAAccess.UDFDefsTbl", sLoginString) as IUDFDefsTbl;
                myOppLinkAcc = pMaHost.CreateObject("MAAccess.OppLink", sLoginString) as IOppLink;
                bSuccess = true;
            }
            finally
            {
                if(!bSuccess)
                {
                    // Only the base is disposed here; COM objects created before the failure are
                    // not released by this path.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// FinalReleaseComObject drops every runtime-callable-wrapper reference, so these fields
        /// must not be used after CleanUp runs.
        /// </summary>
        private void CleanUp()
        {
            if(null != myOppLinkAcc)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(myOppLinkAcc);
            }

            if(null != myUdfDef)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(myUdfDef);
            }

            if (null != myUdfValueAcc)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(myUdfValueAcc);
            }
        }

        /// <summary>
        /// Get the relationship information between two address book entries.
        /// </summary>
        /// <param name="oneKey">MxKey string for one entity..</param>
        /// <param name="anotherKey">MxKey string for the other entity..</param>
        /// <returns>An instance of <see cref="AbEntryRelationship"/>.</returns>
        /// <exception cref="MxRelationshipDoesntExist">Thrown when no relationship exists between the specified keys.</exception>
        public AbEntryRelationship GetRelationship(string oneKey, string anotherKey)
        {
            //do a query
            if(ExistsOneWay(oneKey, anotherKey))
            {
                // ExistsOneWay left the matching link row selected on myOppLinkAcc, so Load reads
                // that current row before the cursor is released.
                AbEntryRelationship relationship = new AbEntryRelationship();
                relationship.Load(myOppLinkAcc, myUdfValueAcc, myUdfDef);
                myOppLinkAcc.EndSelect();
                return relationship;
            }
            else
            {
                throw new MxRelationshipDoesntExist();
            }
        }

        /// <summary>
        /// Get the keys of all the related address book entries to an entry. Typically used to display the entries related to an opportunity.
        /// </summary>
        /// <param name="entryKey">An <see cref="MxKey"/> of an opportunity, contact, or company for which we want all the related entries.</param>
        /// <returns>A List of MxKeys.</returns>
        public List<MxKey> GetKeysOfAllRelatedEntries(string entryKey)
        {
            MxKey temp = new MxKey( entryKey );
            // Only the accepted object types pass; any other key type raises MxKeyTypeException
            // instead of returning an empty list.
            if(temp.IsForObject("MxClient360") || temp.IsForObject("MxContact") || temp.IsForObject("MxOpportunity") || temp.IsForObject("<unreadable>"))
            {//good, a valid key to proceed with
                myOppLinkAcc.Clear();

                myOppLinkAcc.Opp_Id = temp.Value1;
                // Value2 of the key must be an integer string; int.Parse throws FormatException or
                // OverflowException otherwise.
                myOppLinkAcc.Opp_Number = int.Parse( temp.Value2 );
                // Type 14 limits the selection to links between address-book entries, matching the
                // filter used in ExistsOneWay and Relate.
                myOppLinkAcc.Type = 14;
                List<MxKey> ret = new List<MxKey>();
                // When Select finds nothing, the loop is skipped and an empty list is returned.
                if( myOppLinkAcc.Select( 0 ) )
                {
                    do
                    {
                        // Every related entry is reported as an MxClient360 key built as
                        // "Client_Id,Contact_Number", whatever kind of entry the stored row refers
                        // to.
                        MxKey newKey = new MxKey();
                        newKey.ObjectName = "MxClient360";
                        newKey.Value = System.Convert.ToString( myOppLinkAcc.Client_Id ) + "," + System.Convert.ToString( myOppLinkAcc.Contact_Number );
                        ret.Add( newKey );
                    }while( myOppLinkAcc.GetNext() );
                }
                return ret;
            }
            else
            {
                throw new MxKeyTypeException( entryKey );
            }
        }

        /// <summary>
        /// Determines whether a relationship between two Address book entries exists
        /// </summary>
        /// <param name="oneKey">An <see cref="MxKey"/> string of one address book entry. The Key must be of an <see cref="MxClient360"/> and <see cref="MxContact"/> or <see cref="MxOpportunity"/>.</param>
        /// <param name="anotherKey">An MxKey string of the other address book entry. The key structure requirements are the same as OneKey.</param>
        /// <param name="checkBothWays">True to check if two entries are related in both directions, otherwise checks only in the direction entered</param>
        /// <returns><code> true</code> if a relationship exists, <code> false</code> otherwise</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool DoesRelationshipExist(string oneKey, string anotherKey, [MarshalAs(UnmanagedType.U1)] bool checkBothWays)
        {
            // On success the cursor stays open on the found row; callers such as
            // ModifyRelationship read and update that row, and are responsible for calling
            // EndSelect.
            if(ExistsOneWay(oneKey, anotherKey))
            {
                return true;
            }
            // The first lookup's cursor is released before the reverse lookup reuses the same
            // access object.
            myOppLinkAcc.EndSelect();
            if(checkBothWays && ExistsOneWay(anotherKey, oneKey))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a relationship between two Address Book entries.
        /// </summary>
        /// <param name="oneKey">An <see cref="MxKey"/> string. The Key must be of an <see cref="MxClient360"/> or <see cref="MxContact"/> or <see cref="MxOpportunity"/>.</param>
        /// <param name="anotherKey">An MxKey string. The key structure requirements are the same as OneKey.</param>
        /// <param name="Type">type of relationship between thee two Ab Entries specified by OneKey and AnotherKey</param>
        /// <param name="Description">any text, can be empty string.</param>
        /// <param name="BothWays">Specify <code> True</code> if a relationship should be created between One and Another in both directions, otherwise possible to specify <code> False</code>.</param>
        /// <exception cref="MxRelationshipAlreadyExists">Thrown if the relationship already exists between the two keys.</exception>
        /// <exception cref="MxKeyTypeException">Thrown by methods indicate a wrong Key type.</exception>
        /// <exception cref="MxMaAccessInsertException">Thrown if fails to insert a relationship.</exception>
        public void Relate(string oneKey, string anotherKey, string Type, string Description, [MarshalAs(UnmanagedType.U1)] bool BothWays)
        {
            // With BothWays true, a link in either direction counts as existing, so no half of the
            // pair is created.
            if(DoesRelationshipExist(oneKey, anotherKey, BothWays))
            {
                myOppLinkAcc.EndSelect();
                throw new MxRelationshipAlreadyExists();
            }
            myOppLinkAcc.EndSelect();

            MxKey keyOne = new MxKey(oneKey);
            MxKey keyTwo = new MxKey(anotherKey);

            if( keyOne.IsForObject("MxClient360")
                || keyOne.IsForObject("MxContact")
                || keyOne.IsForObject("MxOpportunity")
                || keyOne.IsForObject("<unreadable>")
            )
            {
                if( !(keyTwo.IsForObject("MxClient360")
                    || keyTwo.IsForObject("MxContact")
                    || keyTwo.IsForObject("MxOpportunity")
                    || keyTwo.IsForObject("<unreadable>"))
                )
                {
                    throw new MxKeyTypeException(anotherKey);
                }

                // One time stamp serves as both the Step_Id and the base of the MesName, for
                // example 123456 gives "123456.mro"; that name later keys the relationship type
                // value.
                int temp = MxObject.MaTimeStamp();
                string AssociatedCommTemp = System.Convert.ToString(temp) + ".mro";

                myOppLinkAcc.Clear();

                myOppLinkAcc.Opp_Id = keyOne.Value1;
                myOppLinkAcc.Opp_Number = int.Parse(keyOne.Value2);

                myOppLinkAcc.Client_Id = keyTwo.Value1;
                myOppLinkAcc.Contact_Number = int.Parse(keyTwo.Value2);

                myOppLinkAcc.Type = 14;
                myOppLinkAcc.Step_Id = temp;
                myOppLinkAcc.Description = Description;
                myOppLinkAcc.MesName = AssociatedCommTemp;

                // A failed insert throws before the type is written, so no type value is left
                // without a link row.
                if(!myOppLinkAcc.Insert())
                {
                    throw new MxMaAccessInsertException(myOppLinkAcc.GetLastEventDesc());
                }

                // write type
                WriteRelationshipType(AssociatedCommTemp, Type, false);
            }
            else
            {
                throw new MxKeyTypeException(oneKey);
            }

            // The reverse link is created by a second call with BothWays false, which stops
            // further recursion; that call repeats the existence and key checks for the reversed
            // pair.
            if(BothWays)
            {
                Relate(anotherKey, oneKey, Type, Description, false);
            }
        }

        /// <summary>
        /// Modifies a relationship between two Address Book entries.
        /// </summary>
        /// <param name="oneKey">An MxKey string. The Key must be of an <see cref="MxClient360"/> and <see cref="MxContact"/>.</param>
        /// <param name="anotherKey">An MxKey string. The key structure requirements are the same as OneKey.</param>
        /// <param name="Type">type of relationship between thee two Ab Entries specified by OneKey and AnotherKey</param>
        /// <param name="Description">any text, can be empty string.</param>
        /// <param name="BothWays">Specify <code> True</code> if a relationship should be created between One and Another in both directions, otherwise possible to specify <code> False</code>.</param>
        /// <exception cref="MxRelationshipDoesntExist"> Thrown if no relationship exists between the specified keys specified by oneKey and anotherKey.</exception>
        /// <exception cref="MxMaAccessUpdateException">Thrown if fails to update a relationship.</exception>
        public void ModifyRelationship(string oneKey, string anotherKey, string Type, string Description, [MarshalAs(UnmanagedType.U1)] bool BothWays)
        {
            if(DoesRelationshipExist(oneKey, anotherKey, false))
            {
                // MesName is read before EndSelect, while the found row is still current.
                string AssociatedCommTemp = myOppLinkAcc.MesName;
                myOppLinkAcc.EndSelect(); // Release cursor
                myOppLinkAcc.Description = Description;
                // Update runs after EndSelect and relies on the access object still holding the
                // selected row's fields with the new Description.
                if(!myOppLinkAcc.Update())
                {
                    throw new MxMaAccessUpdateException(myOppLinkAcc.GetLastEventDesc());
                }
                WriteRelationshipType(AssociatedCommTemp, Type, true);
                // The reverse direction is created if missing or modified if present; both calls
                // pass BothWays false, so the recursion ends after one step.
                if(BothWays)
                {
                    if(!DoesRelationshipExist(anotherKey, oneKey, false))
                    {
                        Relate(anotherKey, oneKey, Type, Description, false);
                    }
                    else
                    {
                        ModifyRelationship(anotherKey, oneKey, Type, Description, false);
                    }
                }
            }
            else
            {
                myOppLinkAcc.EndSelect();
                throw new MxRelationshipDoesntExist();
            }
        }

        /// <summary>
        /// Deletes a relationship between two Address Book entries
        /// </summary>
        /// <param name="oneKey">An <see cref="MxKey"/> string. The Key must be of an <see cref="MxClient360"/> and <see cref="MxContact"/>.</param>
        /// <param name="anotherKey">An MxKey string. The key structure requirements are the same as OneKey.</param>
        public void DeleteRelationship(string oneKey, string anotherKey)
        {
            // When no link exists, nothing is deleted and no exception is thrown.
            if(ExistsOneWay(oneKey, anotherKey))
            {
                //first check if the relationship has a type and remove it to keep the DB tidy
                string AssociatedCommTemp = myOppLinkAcc.MesName;

                myUdfValueAcc.Clear();
                myUdfValueAcc.Client_Id = AssociatedCommTemp;
                myUdfValueAcc.Contact_Number = 0;
                // Type_Id 60017 with Contact_Number 0 and the link's MesName identifies the
                // relationship type value; WriteRelationshipType uses the same three fields.
                myUdfValueAcc.Type_Id = 60017;
                if(myUdfValueAcc.Select(0))
                {
                    // The type value is deleted before the link row, so a failed type delete
                    // leaves the link in place.
                    if(!myUdfValueAcc.Delete())
                    {
                        throw new MxMaAccessDeleteException(myUdfValueAcc.GetLastEventDesc());
                    }
                    myUdfValueAcc.EndSelect(); // Release cursor
                }

                if(!myOppLinkAcc.Delete())
                {
                    throw new MxMaAccessDeleteException(myOppLinkAcc.GetLastEventDesc());
                }
                myOppLinkAcc.EndSelect(); // Release cursor
            }
        }

        /// <summary>
        /// Helper type for determining if a relationship is directed from entry one to entry two in the arguments.
        /// </summary>
        /// <param name="oneEntryKey">key of the entry set as entry "one" [that is the "host"] to start relationship selection.</param>
        /// <param name="anotherEntryKey">key of the entry set as entry "two" [that is the "guest"] in the relationship.</param>
        /// <returns>true is references set in parameters and member variables are matching in the exact order, otherwise false.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool ExistsOneWay(string oneEntryKey, string anotherEntryKey)
        {
            // Both keys are validated before any query; the first invalid key raises
            // MxKeyTypeException naming that key.
            MxKey keyOne = new MxKey(oneEntryKey);
            MxKey keyTwo = new MxKey(anotherEntryKey);

            if( keyOne.IsForObject("MxClient360")
                || keyOne.IsForObject("MxContact")
                || keyOne.IsForObject("MxOpportunity")
                || keyOne.IsForObject("<unreadable>")
            )
            {
                if( !(keyTwo.IsForObject("MxClient360")
                    || keyTwo.IsForObject("MxContact")
                    || keyTwo.IsForObject("MxOpportunity")
                    || keyTwo.IsForObject("<unreadable>"))
                )
                {
                    throw new MxKeyTypeException(anotherEntryKey);
                }

                myOppLinkAcc.Clear();

                myOppLinkAcc.Opp_Id = keyOne.Value1;
                myOppLinkAcc.Opp_Number = int.Parse(keyOne.Value2);

                myOppLinkAcc.Client_Id = keyTwo.Value1;
                myOppLinkAcc.Contact_Number = int.Parse(keyTwo.Value2);

                myOppLinkAcc.Type = 14; // Pay attention only to the closed set selection of relationships between AB entries.
                // A true result leaves the matching row selected; the caller must call EndSelect.
                return myOppLinkAcc.Select(0);
            }
            else
            {
                throw new MxKeyTypeException(oneEntryKey);
            }
        }

        /// <summary>
        /// Helper wrapper for writing relationship type to an IUDFValuesTbl instance.
        /// </summary>
        /// <param name="associatedComm">String - file name key for the relationship.</param>
        /// <param name="Type">String form of an integer code of the relationship type; an empty string writes the empty value.</param>
        /// <param name="fClearExisting">True removes an existing type value before writing the new one.</param>
        /// <exception cref="MxMaAccessDeleteException"></exception>
        /// <exception cref="MxMaAccessInsertException"></exception>
        internal void WriteRelationshipType(string associatedComm, string Type, [MarshalAs(UnmanagedType.U1)] bool fClearExisting)
        {
            if( fClearExisting )
            {
                myUdfValueAcc.Clear();
                myUdfValueAcc.Client_Id = associatedComm;
                myUdfValueAcc.Contact_Number = 0;
                myUdfValueAcc.Type_Id = 60017;
                if(myUdfValueAcc.Select(0))
                {
                    // As in DeleteRelationship, the cursor is released here after Delete is
                    // called.
                    if(!myUdfValueAcc.Delete())
                    {
                        throw new MxMaAccessDeleteException(myUdfValueAcc.GetLastEventDesc());
                    }
                    myUdfValueAcc.EndSelect(); // Release cursor
                }
            }

            myUdfValueAcc.Clear();
            myUdfValueAcc.Client_Id = associatedComm;
            myUdfValueAcc.Contact_Number = 0;
            myUdfValueAcc.Type_Id = 60017;
            // An empty Type string stores 65535; any other string must parse as an integer or
            // int.Parse throws.
            int temp = 65535;
            if(Type != "")
            {
                temp = int.Parse(Type);
            }
            myUdfValueAcc.Code_Id = temp;

            if(!myUdfValueAcc.Insert())
            {
                throw new MxMaAccessInsertException(myUdfValueAcc.GetLastEventDesc());
            }
        }

        /// <summary>
        /// This attribute lets a corrupted-state exception from COM release inside CleanUp reach
        /// the finally block, so the base dispose still runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if(disposing)
            {
                try
                {
                    CleanUp();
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
        }
    }
}
