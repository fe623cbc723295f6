using System;
using System.Collections.Specialized;
using System.Text;
using Valraria.SharedUtilities;
namespace Valraria.Data
{
    /// <summary>
    /// This class contains Full Access rights and Read Only rights for a 
    /// specified entity. Currently the lists are mutually exclusive and have a 
    /// maximum size of 1. This restriction will be lifted at a later date
    /// </summary>
    /// <DevNotes>
    /// The implementation of this class is basically a wrapper for two 
    /// StringCollection objects (Full Access List and Read Only List). It's 
    /// provided for convenience and for compatibility with Max record objects.
    /// </DevNotes>
    [Serializable]
    public class EntityRights
    {
        /// <summary>
        /// The type of entity that these rights pertain to
        /// </summary>
        internal int m_EntityType;

        // The row-level rights table's ProgID, and the member that stands for every user (the
        // shared owner marker).
        internal const string EntityRightsProgId = "EntityRightsProgId";
        internal static string MaxpropOwnerAccess { get { return My.g("E"); } }
        // The member that stands for every user (public).
        internal static string PublicKey { get { return MaxpropOwnerAccess; } }
        /// <summary>
        /// The entity ID of the entity that these rights pertain to
        /// </summary>
        internal int m_EntityId;
        /// <summary>
        /// The entity sequence of the entity that these rights pertain to
        /// </summary>
        internal int m_EntitySeq;

        /// <summary>
        /// A set of Full Access Member Keys
        /// </summary>
        internal StringCollection m_FullAccessList;

        /// <summary>
        /// A set of Read Only Access Member Keys
        /// </summary>
        internal StringCollection m_ReadAccessList;

        /// <summary>
        /// Create a new EntityRights object
        /// </summary>
        /// <param name="memKeyRightsCol">
        /// A collection of memberkeys and their respective member rights from the 
        /// Owner field
        /// </param>
        public EntityRights( NameValueCollection memKeyRightsCol )
        {
            //'Because VS 2003 does not honor class level initialization of variables and the client does not
            //'initialize in the default constructor, we call the EntityRights intiailzation routine to
            //'ensure that everything is initialized correctly.
            InitializeEntityRights();

            // Both lists are cleared before loading, so a collection with no entries leaves an
            // instance with no rights at all.
            this.Reset(memKeyRightsCol);
        }

        /// <summary>
        /// Create a new EntityRights object
        /// </summary>
        /// <param name="fullMemberKeyListStr">
        /// A semi-colon seperated list of membber keys for the Full Access member
        /// </param>
        /// <param name="readMemberKeyListStr">
        /// A semi-colon seperated list of membber keys for the Read Only member 
        /// </param>
        public EntityRights( string fullMemberKeyListStr, string readMemberKeyListStr )
        {
            //'Because VS 2003 does not honor class level initialization of variables and the client does not
            //'initialize in the default constructor, we call the EntityRights intiailzation routine to
            //'ensure that everything is initialized correctly.
            InitializeEntityRights();

            // Null strings are treated as empty here, so either argument may be null.
            this.Reset(fullMemberKeyListStr, readMemberKeyListStr);
        }

        /// <summary>
        /// Create a new EntityRights object
        /// </summary>
        public EntityRights()
        {
            //'Because VS 2003 does not honor class level initialization of variables and the client does not
            //'initialize in the default constructor, we call the EntityRights intiailzation routine to
            //'ensure that everything is initialized correctly.
            InitializeEntityRights();

        }

        /// <summary>
        ///   Create an EntityRights object
        /// </summary>
        /// <param name="entityType"> The entity type these rights pertain to (Company, Contact, Opp) </param>
        /// <param name="entityId"> The entity id these rights pertain to </param>
        /// <param name="entitySeq"> the entity sequence these rights pertain to </param>
        internal EntityRights( EntityTypes entityType, int entityId, int entitySeq )
        {
            //'Because VS 2003 does not honor class level initialization of variables and the client does not
            //'initialize in the default constructor, we call the EntityRights intiailzation routine to
            //'ensure that everything is initialized correctly.
            InitializeEntityRights();

            // Only the identifying fields are set; both lists stay empty until something is added.
            m_EntityType = (int)entityType;
            m_EntityId = entityId;
            m_EntitySeq = entitySeq;
        }

        /// <summary>
        /// Return the member of the Full Access list, returns 'Everyone' if the 
        /// collection contains 'Everyone'.
        /// </summary>
        /// <returns> The Full Access member or 'Everyone' or empty string if the collection no memeber </returns>
        internal string GetSingleOrEveryoneFullAccessMember()
        {
            // The "everyone" key wins over any other member in the list, so it is checked before
            // the count.
            if( this.m_FullAccessList.Contains( My.g("E") ) )
            {
                return My.g("ꑫ");
            }

            // Only a list with exactly one member yields a key; two or more members fall through
            // to the no-single-member result.
            if( this.m_FullAccessList.Count == 1 )
            {
                return this.m_FullAccessList[0];
            }

            // There is no single member in the collection, return an empty string
            return My.g("ꑸ");
        }

        /// <summary>
        /// Read access falls back to the full access list when the read list is empty, so a record
        /// with one full access member reports that member for both fields.
        /// </summary>
        internal string GetSingleOrEveryoneReadAccessMember()
        {
            // if 'everyone' is the full access list member then the read access list should be empty
            if( this.m_FullAccessList.Contains( My.g("E") ) )
            {
                return My.g("ꑫ");
            }

            // check to see if the read access list holds a single member or 'Everyone'
            if( this.m_ReadAccessList.Count != 0 )
            {
                // A read list with two or more members has no single member and is not resolved
                // through the full access list.
                if( this.m_ReadAccessList.Count == 1 )
                {
                    if( this.m_ReadAccessList[0] == My.g("E") )
                    {
                        return My.g("ꑫ");
                    }
                    else
                    {
                        return this.m_ReadAccessList[0];
                    }
                }

                // There is no single member in the collection, return an empty string
                return My.g("ꑸ");
            }

            // The read access list is empty, use the single full access member
            if( this.m_FullAccessList.Count == 1 )
            {
                // This fallback is only reached when the read list is empty and the full access
                // list holds exactly one key.
                if( this.m_FullAccessList[0] == My.g("E") )
                {
                    return My.g("ꑫ");
                }
                else
                {
                    return this.m_FullAccessList[0];
                }
            }

            // There is no single member in the collection, return an empty string
            return My.g("ꑸ");
        }

        /// <summary>
        /// The first key is appended as it is and every later key goes through the separator
        /// format, so one key gives no separator and an empty list gives an empty string.
        /// </summary>
        internal string GetFullAccessListStr()
        {
            StringBuilder fullAccessSB = new StringBuilder();
            foreach (string memberKey in this.m_FullAccessList)
            {
                // An empty builder marks the first key, so an empty member key leaves the builder
                // empty and the next key is also written without a separator.
                if (string.IsNullOrEmpty(fullAccessSB.ToString()))
                    fullAccessSB.Append(memberKey);
                else
                {
                    //Use Member Key List Seperator
                    fullAccessSB.Append(string.Format(My.g("ꑼ"), memberKey));
                }
            }
            // Return what we have
            return fullAccessSB.ToString();
        }

        internal string GetReadAccessListStr()
        {
            StringBuilder readAccessSB = new StringBuilder();
            foreach (string memberKey in this.m_ReadAccessList)
            {
                if (string.IsNullOrEmpty(readAccessSB.ToString()))
                    readAccessSB.Append(memberKey);
                else
                {
                    //Use Member Key List Seperator
                    readAccessSB.Append(string.Format(My.g("ꑼ"), memberKey));
                }
            }
            // Return what we have
            return readAccessSB.ToString();
        }

        /// <summary>
        /// Adding the "everyone" key wipes both lists, so after it the full access list holds that
        /// key alone and no one is listed for read access.
        /// </summary>
        internal void AddSingleFullAccessUser(string memKeyToAdd)
        {
            // Don't add it if it's already in the full access list
            if (!this.m_FullAccessList.Contains(memKeyToAdd))
            {
                // if we're adding everyone, we need to clear the lists
                if (memKeyToAdd == My.g("E"))
                {
                    // The read list is cleared as well, because full access for everyone covers
                    // read access for everyone.
                    this.m_ReadAccessList.Clear();
                    // Clear the full access list
                    this.m_FullAccessList.Clear();
                    // Add Everyone member key
                    this.m_FullAccessList.Add(My.g("E"));
                }
                else
                {
                    // if we're adding a member that is already in the read access list, it needs to be removed
                    if (this.m_ReadAccessList.Contains(memKeyToAdd))
                    {
                        // A key is kept in only one list; moving it to full access removes its
                        // read-only entry.
                        this.m_ReadAccessList.Remove(memKeyToAdd);
                    }

                    // Add MemberKey to the Full Access List if 'Everyone' isn't already the FullAccess list member
                    if (!this.m_FullAccessList.Contains(My.g("E")))
                    {
                        // Once "everyone" holds full access, further keys are ignored rather than
                        // added beside it.
                        this.m_FullAccessList.Add(memKeyToAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Read access is refused whenever "everyone" already holds either right, or the key
        /// already has full access, so the read list never repeats a full access key.
        /// </summary>
        internal void AddSingleReadAccessUser(string memKeyToAdd)
        {
            // Nothing to add if 'Everyone' already has full access
            if (this.m_FullAccessList.Contains(My.g("E")))
                return;

            // Nothing to add if 'Everyone' already has read access
            if (this.m_ReadAccessList.Contains(My.g("E")))
                return;

            // Don't add it if it's already in the full access list
            if (this.m_FullAccessList.Contains(memKeyToAdd))
                return;

            // if we're adding everyone, we need to clear the read access list and add Everyone
            if (memKeyToAdd == My.g("E"))
            {
                // Clear the read access list
                this.m_ReadAccessList.Clear();
                // Add Everyone member key
                this.m_ReadAccessList.Add(My.g("E"));
            }
            else
            {
                // Add MemberKey to the Read Rights List if 'Everyone' isn't already the read access list member
                if (!this.m_ReadAccessList.Contains(My.g("E")) && !this.m_ReadAccessList.Contains(memKeyToAdd))
                {
                    // A key already in the read list is not added again.
                    this.m_ReadAccessList.Add(memKeyToAdd);
                }
            }
        }

        /// <summary>
        /// Sets Entity Type, ID and sequence to -1, 0 and 0 and creates full and read lists
        /// </summary>
        internal void InitializeEntityRights()
        {
            // A type of -1 marks rights that are not yet tied to an entity; the overload taking an
            // entity type replaces it.
            this.m_EntityType = -1;
            this.m_EntityId = 0;
            this.m_EntitySeq = 0;
            this.m_ReadAccessList = new StringCollection();
            this.m_FullAccessList = new StringCollection();
        }

        /// <summary>
        /// The type of entity that these rights pertain to
        /// </summary>
        internal EntityTypes Type
        {
            // The stored int is cast back without any range check, so -1 comes back as an EntityTypes value
            // with no named member unless EntityTypes defines one.
            get { return (EntityTypes)this.m_EntityType; }
        }

        /// <summary>
        /// A set of Full Access Member Keys
        /// </summary>
        public StringCollection FullAccessMembers
        {
            // The live collection is returned, so callers can add to it directly and bypass the
            // exclusivity rules kept by the add methods.
            get { return this.m_FullAccessList; }
        }

        /// <summary>
        /// A set of Read Only Access Member Keys
        /// </summary>
        public StringCollection ReadAccessMembers
        {
            get { return this.m_ReadAccessList; }
        }

        /// <summary>
        /// Each value must convert to an integer, because Convert.ToInt32 throws on text that is
        /// not a number; values other than 1 and 2 are skipped.
        /// </summary>
        public void Reset( NameValueCollection memKeyRightsCol )
        {
            // Reset the rights for both lists
            this.m_FullAccessList.Clear();
            this.m_ReadAccessList.Clear();

            // Populate the lists
            for( int i = 0; i < memKeyRightsCol.Count; i++ )
            {
                // first check ot see if the member has read-only or full-access rights
                int memberRights = System.Convert.ToInt32( memKeyRightsCol[i] );
                // Entries are handled in collection order, so a read entry that comes before a
                // full entry for the same key is later removed by the full access add.
                if( memberRights == 2 )
                {
                    // 2 indicates Full Access for the member
                    string memberKey = memKeyRightsCol.AllKeys[i];

                    // convert user key to member key by adding the '1' prefix
                    AddSingleFullAccessUser(  User.GetUserIdFromKey( memberKey ) );
                }
                else if( memberRights == 1 )
                {
                    string memberKey = memKeyRightsCol.AllKeys[i];

                    // convert user key to member key by adding the '1' prefix
                    AddSingleReadAccessUser(  User.GetUserIdFromKey( memberKey ) );
                }
            }
        }

        /// <summary>
        /// Reset the rights with the provided lists
        /// </summary>
        public void Reset( string fullMemberKeyListStr, string readMemberKeyListStr )
        {
            // Null input is replaced with an empty string so Split can run and yields no keys.
            if( fullMemberKeyListStr == null )
                fullMemberKeyListStr = string.Empty;
            if( readMemberKeyListStr == null )
                readMemberKeyListStr = string.Empty;

            // Parse the strings into pieces
            string[] fullMemKeyArray = fullMemberKeyListStr.Split( My.g("ꑟ").ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
            // Every character of the separator string counts as a delimiter, and empty pieces are
            // dropped, so repeated or trailing separators add no empty keys.
            string[] readMemKeyArray = readMemberKeyListStr.Split( My.g("ꑟ").ToCharArray(), StringSplitOptions.RemoveEmptyEntries );

            // Reset the rights for both lists
            this.m_FullAccessList.Clear();
            // The lists are cleared only after both strings have been split.
            this.m_ReadAccessList.Clear();

            // Full access keys are added first so that a key in both strings ends up with full
            // access only.
            for (int i = 0; i < fullMemKeyArray.Length; i++)
            {
                string _fullMemberKey = fullMemKeyArray[i];

                // Convert it to a User Key
                AddSingleFullAccessUser(User.GetUserIdFromKey(_fullMemberKey));
            }

            // Read keys added after "everyone" in either list are ignored by the read add rules.
            for (int i = 0; i < readMemKeyArray.Length; i++)
            {
                string _readMemberKey = readMemKeyArray[i];

                // Convert it to a User Key
                AddSingleReadAccessUser(User.GetUserIdFromKey(_readMemberKey));
            }
        }

        /// <summary>
        /// Copies the passed rights into this instance
        /// </summary>
        /// <param name="cpyRights"> </param>
        public void Copy( EntityRights cpyRights )
        {
            // A null source leaves this instance unchanged rather than clearing it.
            if( cpyRights != null )
            {
                // First clear the lists 
                this.m_ReadAccessList.Clear();
                // Keys are copied as they stand, without passing through the add rules, so the
                // copy keeps whatever state the source holds.
                this.m_FullAccessList.Clear();
                // Copying from the same instance clears the lists before reading them, so both
                // lists end up empty.
                foreach( string readListMember in cpyRights.m_ReadAccessList )
                {
                    // Add it to the list of read enties
                    this.m_ReadAccessList.Add( readListMember );
                }

                // The source is only read, so later changes to the source do not reach this copy.
                foreach( string fullListMember in cpyRights.m_FullAccessList )
                {
                    // Add it to the list of full access entries
                    this.m_FullAccessList.Add( fullListMember );
                }
            }
        }

        /// <summary>
        /// Return the first member key in the Full Access list, return string.empty if the collection is empty.
        /// </summary>
        /// <returns> The full access rights key for specified entity </returns>
        public string GetFullAccessFieldKey()
        {
            // The same single-or-everyone rule applies, so an empty or multi-member list also
            // reaches the key conversion below.
            string fullAccessFieldKeyStr = GetSingleOrEveryoneFullAccessMember();

            // Switch it out with a user key
            if( String.Compare( fullAccessFieldKeyStr, My.g("ꑫ"), true)==0)
            {
                // The "everyone" result is compared ignoring case and is reported as an empty
                // field key.
                return ("");
            }
            else
            {
                // Make it a user key
                return ( User.GetUserKeyFromId( fullAccessFieldKeyStr ) );
            }
        }

        /// <summary>
        /// Return the first member key in the Read Access list
        /// </summary>
        /// <returns> The read access rights key for specified entity </returns>
        public string GetReadAccessFieldKey()
        {
            // This may return the full access member when the read list is empty.
            string readAccessFieldKeyStr = this.GetSingleOrEveryoneReadAccessMember();

            // The "everyone" result is compared ignoring case and returned as an empty key,
            // matching the full access field key.
            if (String.Compare(readAccessFieldKeyStr, My.g("ꑫ"), true) == 0)
            {
                return "";
            }
            else
            {
                // Make it a user key
                return User.GetUserKeyFromId(readAccessFieldKeyStr);
            }
        }

        /// <summary>
        /// Create a semi-colon seperated list of member keys for the Full Access member(s)
        /// </summary>
        public string GetFullAccessMemberListStr()
        {
            // This uses the same joining rule as the internal list string, but each member key is
            // converted to a user key first.
            StringBuilder fullAccessSB = new StringBuilder();
            foreach (string memberKey in this.m_FullAccessList)
            {
                // The check is made on the converted text, so a key that converts to an empty
                // string does not count as the first entry.
                if (string.IsNullOrEmpty(fullAccessSB.ToString()))
                    fullAccessSB.Append(User.GetUserKeyFromId(memberKey));
                else
                {
                    //Use Member Key List Seperator
                    fullAccessSB.Append(string.Format(My.g("ꑼ"), User.GetUserKeyFromId(memberKey)));
                }
            }
            // Return what we have
            return fullAccessSB.ToString();
        }

        /// <summary>
        /// Create a semi-colon seperated list of member keys for the Read Only member(s)
        /// </summary>
        public string GetReadAccessMemberListStr()
        {

            // Read-only keys are converted to user keys in list order and joined the same way as
            // the full access list.
            StringBuilder readAccessSB = new StringBuilder();
            foreach (string memberKey in this.m_ReadAccessList)
            {
                // The same first-entry rule applies here, so a key that converts to an empty
                // string is not counted as the first entry.
                if (string.IsNullOrEmpty(readAccessSB.ToString()))
                    readAccessSB.Append(User.GetUserKeyFromId(memberKey));
                else
                {
                    //Use Member Key List Seperator
                    readAccessSB.Append(string.Format(My.g("ꑼ"), User.GetUserKeyFromId(memberKey)));
                }
            }
            // Return what we have
            return readAccessSB.ToString();
        }

        /// <summary>
        /// Addes the memberKey to the full access list. Read only members will be automatically removed from the read only list
        /// </summary>
        /// <param name="memberKey"> The member key to add the the list based on the members full/read only status </param>
        public void AddFullAccessMember( string memberKey )
        {
            // The key passes through the user-type strip before the add rules, the same way as
            // keys loaded by Reset.
            this.AddSingleFullAccessUser( User.GetUserIdFromKey( memberKey ) );
        }

        /// <summary>
        /// Addes the memberKey to the read only list
        /// </summary>
        /// <param name="memberKey"> The member key to add the the list based on the members full/read only status </param>
        public void AddReadAccessMember( string memberKey )
        {
            // The read add rules apply, so the call does nothing when the key or "everyone"
            // already has access.
            this.AddSingleReadAccessUser( User.GetUserIdFromKey( memberKey ) );
        }
    }
}
