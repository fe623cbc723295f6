namespace Resources {
    // The two strings DBMgrEx reads that no other piece of the class declares (their keys are in RenvaZa.resx).
    public partial class RenvaZa {
        
        public static string MSG_CREAT_DBM_INVALID_NAME {
            get {
                return ResourceManager.GetString("MSG_CREAT_DBM_INVALID_NAME", resourceCulture);
            }
        }
        
        public static string MSG_OVERWRITE_DBM {
            get {
                return ResourceManager.GetString("MSG_OVERWRITE_DBM", resourceCulture);
            }
        }
    }
}
