using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

    /// <summary>
    /// Folder access 
    /// </summary>
	internal class FolderAccess :
        AccessBase, IFolderAccess
    {
        #region Private members
        private ErrorCode _lastErrorCode;
        protected UdfDefinitionEditor crudHelper;
        protected FolderSecHandler folderSecurity;
        /// <summary>
        /// Gets the Data layer definition of folder metadata.
        /// </summary>
        /// <value>Data layer definition of folder metadata.</value>
    	private UdfDefinitionEditor Crud
        {
            get
            {
                // Created on first use and then reused, so every call within one instance shares
                // the same editor and its command.
                if (crudHelper == null)
                {
                    crudHelper = new UdfDefinitionEditor(Context);
                }
                return crudHelper;
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The last error code.
        /// </summary>
        /// <value>The last error code.</value>
        public ErrorCode LastErrorCode 
        {
            get
            {
                return _lastErrorCode;
            }
            // Only this class and subclasses set the code; each public operation resets it to
            // Unknown2 first and sets Ok only after committing.
            protected set
            {
                _lastErrorCode = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Instantiate new instance of this class.
        /// </summary>
        /// <param name="context">An access context containing database connections.</param>
        /// <param name="init">A function that can be used to set flags on instance.</param>
        public FolderAccess(IAccessContext context, Action<IFolderAccess> init = null)
            : base(context)
        { 
            // Initial value
            LastErrorCode = ErrorCode.Unknown2;

            // Allow flags to be set after Context is set.
            if (init != null)
                init(this);
        }
        #endregion

        #region Public methods
        public void SetSecurity(ISecContext sctx)
        {
            // Must be called before Create, Update or Delete, because the permission checks read
            // folderSecurity.
            folderSecurity = new FolderSecHandler(sctx);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Checks User Permissions for Create.
        /// </summary>
        /// <returns>True if user has proper permissions to create new folder, False otherwise. Use LastErrorCode property to determine reason for failure.</returns>
        internal bool CheckCreateAccess()
        {
            // Sets LastErrorCode only on failure; on success the caller's earlier value is left as
            // it was.
            if (!folderSecurity.CanCreate())
            {
                LastErrorCode = ErrorCode.CreateAccessDenied;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks User Permissions for Update.
        /// </summary>
        /// <returns>True if user has proper permissions to update folder, False otherwise. Use LastErrorCode property to determine reason for failure.</returns>
        internal bool CheckUpdateAccess()
        {
            if (!folderSecurity.CanUpdate())
            {
                LastErrorCode = ErrorCode.UpdateAccessDenied;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Checks User Permissions for Delete.
        /// </summary>
        /// <returns>True if user has proper permissions to delete folder, False otherwise. Use LastErrorCode property to determine reason for failure.</returns>
        internal bool CheckDeleteAccess()
        {
            if (!folderSecurity.CanDelete())
            {
                LastErrorCode = ErrorCode.DeleteAccessDenied;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does basic validation on folder object to ensure there are no missing or invalid object. This is done prior performing insert or update operations.
        /// </summary>
        /// <param name="o">Folder to be validated.</param>
        /// <param name="hasProperties">If true, folder name and appliesto will be validated, otherwise only folder key will be validated.</param>
        /// <returns>True if all validation tests passed, False otherwise. Use LastErrorCode property to determine reason for failure.</returns>
        internal bool ValidateFolder(IFolderObject o, bool hasProperties = true)
        {
            // Validate class level definition
            string message = null;
            // Schema validation runs first, so a schema failure is reported even when the key is
            // Root or the name is missing.
            if (!o.Schema.Validate(o, ref message))
            {
                LastErrorCode = ErrorCode.SchemaValidationFail;
                return false;
            }

            // Test if root folder
            if (((FolderKey)o.Key).Equals(FolderKey.Root))
            {
                LastErrorCode = ErrorCode.InvalidKey;
                return false;
            }

            // Create passes true, so name and AppliesTo must be present; Update passes false and
            // needs only a key with a value.
            if (hasProperties)
            {
                if (!o.Property2(FolderSchema.AppliesToProperty).HasValue)
                {
                    LastErrorCode = ErrorCode.MissingFolderAppliesTo;
                    return false;
                }
                if (String.IsNullOrEmpty(o.Property<IStringValue>(FolderSchema.NameProperty).Value))
                {
                    LastErrorCode = ErrorCode.MissingFolderName;
                    return false;
                }
            }
            else
            {
                if (!o.Key.HasValue)
                {
                    LastErrorCode = ErrorCode.InvalidKey;
                    return false;
                }
            }

            // Checked in both modes: when AppliesTo is present it must hold at least one entry.
            if (o.HasProperty(FolderSchema.AppliesToProperty))
            {
                if (o.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(FolderSchema.AppliesToProperty).Count < 1)
                {
                    LastErrorCode = ErrorCode.InvalidFolderAppliesTo;
                    return false;
                }

            }
            
            // All is good
            return true;
        }


        /// <summary>
        /// Applies the defaults of the editor to the runtime structure and assigns the object values to it.
        /// </summary>
        /// <param name="folder">Runtime structure that will hold parsed properties (or values).</param>
        /// <param name="o">The object whose property values will be assigned to runtime structure.</param>
        /// <param name="crud">The editor that supplies the defaults.</param>
        /// <param name="trans">The transaction in use.</param>
        /// <returns>True if successful; false otherwise.</returns>
        internal bool PersistFolder(UdfDefinitionEditor.UdfDefinitionRow folder, IFolderObject o, UdfDefinitionEditor crud, SqlTransaction trans)
        {
            // Defaults are applied before mapping, so any value the object supplies overwrites the
            // default.
            crud.ApplyDefaultsWithStyle(folder, trans);
            return MapFolderFields(folder, o);
        }


        /// <summary>
        /// Assigns object values to the runtime structure.
        /// </summary>
        /// <param name="folder">Runtime structure that will hold parsed properties (or values).</param>
        /// <param name="o">The object whose property values will be assigned to runtime structure and eventually to database.</param>
        /// <returns>True if successful; false otherwise.</returns>
        internal bool MapFolderFields(UdfDefinitionEditor.UdfDefinitionRow folder, IFolderObject o)
        {
            // Must be set and must not be unknown
            if (o.HasProperty(FolderSchema.AppliesToProperty))
            {
                // A type that maps to the default ClientType makes the whole mapping fail before
                // later fields are set.
                var appliesto = o.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(FolderSchema.AppliesToProperty);
                if (!MapAppliesTo(appliesto, folder))
                    return false;
            }

            // The folder name is stored in the Description column.
            if (o.HasProperty(FolderSchema.NameProperty))
            {
                folder.Description = o.Property<IStringValue>(FolderSchema.NameProperty).Value;
            }

            if (o.HasPropertyValue(FolderSchema.AppliesToSubFolderProperty))
            {
                var subfolders = o.Property<MxInt32KeyBase>(FolderSchema.AppliesToSubFolderProperty);
                MapCodeId(subfolders, folder);
            }

            // Optional
            if (o.HasProperty(FolderSchema.OrderProperty))
            {
                int order;
                // An order string that does not parse is stored as a database null rather than
                // rejected.
                if (CustomSortSchema.Parse(out order, o.Property<IStringValue>(FolderSchema.OrderProperty).Value))
                {
                    folder.CustomSort = SecureRecordBase.DataColumn.BoxIntForDbType(order, System.Data.SqlDbType.Int);
                }
                else
                {
                    folder.CustomSort = SecureRecordBase.DbNullValue;
                }
            }

            // Optional
            if (o.HasProperty(FolderSchema.TagProperty))
            {
                folder.TAG = o.Property<IStringValue>(FolderSchema.TagProperty).Value;
            }

            return true;
        }
        
        /// <summary>
        /// Sets the AppliesToEnum to its numeric equivalents.
        /// </summary>
        /// <param name="appliesto">AppliesToEnum which needs to be converted to numeric value.</param>
        /// <param name="folder">Runtime structure that will hold converted numeric value.</param>
        /// <returns>True if successful; false otherwise.</returns>
        internal bool MapAppliesTo(MetadataSchema.AppliesToEnumSchema.AppliesToEnum appliesto, UdfDefinitionEditor.UdfDefinitionRow folder)
        {
            var type = ClientName.ClientName2ClientType(appliesto);
            // The default ClientType value means the conversion failed, so it can never be stored.
            if (type == default(ClientType))
                return false;

            folder.ClientType = (Int32)type;

            return true;
        }


        /// <summary>
        /// Set the folder key to the runtime structure.
        /// </summary>
        /// <param name="folderKey">Parent folder key for the current folder object.</param>
        /// <param name="folder">Runtime structure that will hold the parent folder (similar to the ROOT directory).</param>
        /// <returns>True if successful; false otherwise.</returns>
        internal bool MapCodeId(MxInt32KeyBase folderKey, UdfDefinitionEditor.UdfDefinitionRow folder)
        {
            // CodeId is left unchanged when the key has no value.
            if (folderKey.HasValue)
                folder.CodeId = folderKey.Id;
            else
            {
                return false;
            }
            return true;
        }

        #endregion

        #region IFolderAccess functions begin
        public IMetadataObject CreateMetadataObject(MetadataSchema schema, IScope scope, MxKey key)
        {
            return null;
        }

        /// <summary>
        /// Creates new folder object to the database.
        /// </summary>
        /// <param name="o">Object to be created in database.</param>
        /// <returns>True if create succeeded, False otherwise. Use LastErrorCode property to determine reason for failure.</returns>
        public bool Create(IFolderObject o)
        {
            //Initial value
            LastErrorCode = ErrorCode.Unknown2;

            // Permission test
            if (!CheckCreateAccess())
                return false;

            // Declared outside the using blocks so the generated TypeId can be read after commit.
            UdfDefinitionEditor.UdfDefinitionRow folder;

            if (!ValidateFolder(o))
                return false;

            // The process lock, named after the type, serializes folder writes; it is taken before
            // the transaction and released after it ends.
            using (new ProcessLock(Connection, GetType().FullName))
            {
                using (var trans = Connection.BeginTransaction())
                {
                    using (var command = new SqlCommand("", Connection, trans))
                    {
                        // Criteria
                        Crud.UseCommand(command);
                        Crud.BuildSelectQuery();

                        // Create runtime structure for this object to be created in database.
                        folder = new UdfDefinitionEditor.UdfDefinitionRow();

                        // An unmappable AppliesTo stops the create; the transaction is disposed
                        // without a commit.
                        if (!PersistFolder(folder, o, Crud, trans))
                        {
                            LastErrorCode = ErrorCode.InvalidFolderAppliesTo;
                            return false;
                        }

                        //do the insert
                        Crud.ExecuteInsert(folder, trans);
                    }
                    // An exception before Commit disposes the transaction without committing, so
                    // nothing is inserted.
                    trans.Commit();
                }
            }
            // Assigns the key only after a successful commit; Id is taken from folder.TypeId.
            o.Key.Assign((int)folder.TypeId);

            // Passed all test
            LastErrorCode = ErrorCode.Ok;
            return true;
        }

        public bool Update(IFolderObject o)
        {
            // Sized for a typical UPDATE statement; it grows if needed.
            LastErrorCode = ErrorCode.Unknown2;
            StringBuilder cmdbld = new StringBuilder(1024);

            if (!CheckUpdateAccess())
                return false;

			if (!ValidateFolder(o, false))
	            return false;
			
            using (new ProcessLock(Connection, GetType().FullName))
            {
                using (var trans = Connection.BeginTransaction())
                {
                    using (var command = new SqlCommand("", Connection, trans))
                    {
                        UdfDefinitionEditor.UdfDefinitionRow keyObj; 
                        Crud.UseCommand(command);
                        // FindOrAddField resolves the column names used in the criteria and sort
                        // below.
                        var typeDef = Crud.FindOrAddField("TContact");
                        var cidFld = Crud.FindOrAddField("FOLDERCID");
                        var idFld = Crud.FindOrAddField("ID");

                        string criteria = String.Format(StringTableLoader.GetString(160659), typeDef.Name, o.Key.Id.ToString(), cidFld.Name);
                        string sort = typeDef.Name + "," + cidFld.Name + "," + idFld.Name;

                        // Only the first matching row is updated from the object.
                        keyObj = Crud.ReadRecords(criteria, sort).FirstOrDefault();

                        if (keyObj == null)
                        {
                            LastErrorCode = ErrorCode.ObjectNotFound;
                            return false;
                        }

                        // The clone takes the new values while keyObj keeps the stored ones, so
                        // only the columns that differ go into the statement.
                        UdfDefinitionEditor.UdfDefinitionRow folderObj = keyObj.Clone();
                        MapFolderFields(folderObj, o);

                        // Generate SQL statement
                        if (Crud.TryAppendChangedColumns(cmdbld, (object[])folderObj, (object[])keyObj, null))
                        {
                            Crud.AppendTableHeader(cmdbld);
                            Crud.AppendBlock2(cmdbld, criteria);

                            command.CommandText = cmdbld.ToString();
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            // When nothing changed, false is returned with LastErrorCode still
                            // Unknown2, and the transaction is disposed without a commit.
                            return false; // data not prepared for update. No changes happened.
                        }

                    }
                    trans.Commit();
                }
            }

            LastErrorCode = ErrorCode.Ok;
            return true;
        }

        public bool Delete(IFolderObject o)
        {
            LastErrorCode = ErrorCode.Unknown2;
            if (!CheckDeleteAccess())
                return false;

            //Validate Delete
            if (!o.Key.HasValue)
            {
                // A key without a value or the Root key both report InvalidKey.
                LastErrorCode = ErrorCode.InvalidKey;
                return false;
            }
            if (((FolderKey)o.Key).Equals(FolderKey.Root))
            {
                LastErrorCode = ErrorCode.InvalidKey;
                return false;
            }

            using (new ProcessLock(Connection, GetType().FullName))
            {
                using (var trans = Connection.BeginTransaction())
                {
                    using (var command = new SqlCommand("", Connection, trans))
                    {
                        // first do a EXISTS subquery against the data table to check for any records referencing this folder. 
                        // Note that we must specify the column using the 1-XXXn notation for Mod fields since the FolderCId field belongs to ContactG, not ContactM.
                        command.CommandText = String.Format("SELECT 1 FROM ContactM WHERE ([1-FOLDERCID] = {0})", o.Key.Id);

                        // Any row referencing the folder blocks the delete; ExecuteScalar returns
                        // null only when no row matches.
                        if (command.ExecuteScalar() != null)
                        {
                            LastErrorCode = ErrorCode.DeleteValidationFail;
                            // Returning here disposes the transaction without a commit, so nothing
                            // is changed.
                            return false; //value updated;
                        }

                        StringBuilder cmd = new StringBuilder(1024);
                        // The alias and table header are appended before the criteria block so the
                        // statement is built in that order.
                        Crud.AppendAlias(cmd);
                        Crud.AppendTableHeader(cmd);
                        string criteria = String.Format(StringTableLoader.GetString(160337), Crud.FindOrAddField("TCONTACT").Name, o.Key.Id.ToString());

                        Crud.AppendBlock2(cmd, criteria);

                        command.CommandText = cmd.ToString();
                        command.ExecuteNonQuery();
                    }

                    trans.Commit();
                }
            }

            LastErrorCode = ErrorCode.Ok;

            return true;
        }
        #endregion
    }
