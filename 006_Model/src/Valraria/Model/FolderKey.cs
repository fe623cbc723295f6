namespace Valraria.Model
{
    /// <summary>
    /// Class that contains the key belonging to the Folder entity.
    /// </summary>
    public class FolderKey : MxInt32KeyBase
    {
        /// <summary>
        /// A key for the root folder.
        /// </summary>
        public static FolderKey Root = new FolderKey(0);
        
        /// <summary>
        /// <see cref="MxKey"/>
        /// </summary>
        public FolderKey(KeySchema schema) : base(schema, EntityType.Folder) { }
        /// <summary>
        /// <see cref="MxKey"/>
        /// </summary>
        public FolderKey() : base(EntityType.Folder) { }
        /// <summary>
        /// <see cref="MxKey"/>
        /// </summary>
        /// <param name="typeId"></param>
        public FolderKey(int typeId) : base(EntityType.Folder)
        {
            // The id goes through Assign so Value and Id are always set together.
            Assign(typeId);
        }

        /// <summary>
        /// <see cref="MxInt32KeyBase.Assign(int)"/>
        /// </summary>
        /// <param name="typeId"></param>
        public override void Assign(int typeId)
        {
            // The value is the data layer's key of the UDF setup folder with this type id, the key
            // UdfSetupFolder writes and the setup folder access reads and deletes by.
            Value = Valraria.Data.UdfSetup.ToUdfSetupKey(typeId);
            Id = typeId;
        }
        /// <summary>
        /// <see cref="MxInt32KeyBase.TryParse(string)"/>
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override bool TryParse(string key)
        {
            try
            {
                // A key of another object or without a number throws, and is rejected. Id 0 is
                // accepted here; it is the id Root uses.
                Id = Valraria.Data.UdfSetup.GetTypeIdFromKey(key);
                Value = key;
            }
            catch (System.Exception) { return false; }
            return true;
        }
    }
}
