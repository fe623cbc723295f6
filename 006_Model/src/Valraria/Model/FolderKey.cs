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
            // The encoded form is "Folder|" followed by the id, e.g. "Folder|7"; TryParse expects
            // exactly two tokens.
            Value = MxKey.EncodeUrlSafeBase64("Folder" + "|" + typeId);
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
                if (!MxKey.TryDecodeTokens(out string[] parts, key)) { return false; }
                // Folder keys have no revision token, so any other token count is rejected.
                if (parts.Length != 2) { return false; }
                if (!MxKey.FirstKeyEquals(parts, "Folder")) { return false; }
                // Id 0 is accepted here; it is the id Root uses.
                Id = System.Convert.ToInt32(parts[1]);
                // Id may already be changed when this line is reached; an exception just before it
                // leaves Id updated but Value not.
                Value = key;
            }
            catch (System.Exception) { return false; }
            return true;
        }
    }
}
