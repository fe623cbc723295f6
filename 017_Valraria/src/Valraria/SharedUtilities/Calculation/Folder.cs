/*
 * Each folder can link to a parent, and getFolderName joins descriptions into a
 * backslash-terminated path. Recursion climbs only while the parent's type ID differs.
 */
namespace Valraria.SharedUtilities.Calculation
{
    class Folder
    {
        public uint folderTypeID;
        public uint folderParentID;
        public uint folderTableID;
        public string folderDesc;
        public Folder parentFolder;

        public Folder(uint typeID, uint parentID, uint tableID, string desc)
        {
            this.folderTypeID = typeID;
            this.folderParentID = parentID;
            this.folderTableID = tableID;
            this.folderDesc = desc;
            this.parentFolder = null;
        }

        public string getFolderName()
        {
            string folderName = folderDesc + "\\";
            // With Root (type 1) as the parent of Sub (type 2), the result is "Root\Sub\".
            if (this.parentFolder != null &&
                this.folderTypeID != this.parentFolder.folderTypeID)
            {	// as long as parent's type ID differs from this one
                folderName = this.parentFolder.getFolderName() + folderName;
            }
            return folderName;
        }
    }
}
