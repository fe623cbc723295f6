/*
 * Each property below reads one string, by its own name, from the embedded resources through a
 * resource manager that is created once and kept. The lookup uses the Culture set on the class, or
 * the current thread's UI culture when none is set. Culture and the manager are static, so they
 * are shared by every caller in the application domain.
 */
namespace Resources {
    // The other half of the partial Resources.Wireless (Wireless.Designer.cs holds the first 174 keys): its resource
    // manager over the embedded Wireless.App_GlobalResources.Wireless.resources, the culture, and the keys the
    // sign-in pages read that the first half lacks.
    public partial class Wireless {
        /// <summary>
        /// Null until ResourceManager is first read; after that it holds the one manager all the
        /// properties use.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Stays null unless Culture is set, and a null culture makes each lookup use the current
        /// thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// All members are static, so no instance is needed; being internal, it also keeps other
        /// assemblies from creating one.
        /// </summary>
        internal Wireless() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // ReferenceEquals checks for null without going through any overloaded equality
                // operator.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name, together with this class's assembly, selects the embedded
                    // resource set; cultures other than the neutral one are looked for in
                    // satellite assemblies that sit beside it.
                    resourceMan = new global::System.Resources.ResourceManager("Wireless.App_GlobalResources.Wireless", typeof(Wireless).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Whatever is set here applies to every later lookup by any caller, not only the one that
        /// set it.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// A worked case: with Culture unset and a thread UI culture of fr-FR, the lookup tries
        /// fr-FR, then fr, then the neutral resources, and gives null when no set has the key.
        /// </summary>
        public static string GEN_LOGIN_ENTER {
            get {
                return ResourceManager.GetString("GEN_LOGIN_ENTER", resourceCulture);
            }
        }

        public static string GEN_LOGIN_NEW_PSWD {
            get {
                return ResourceManager.GetString("GEN_LOGIN_NEW_PSWD", resourceCulture);
            }
        }

        public static string GEN_LOGIN_NEW_PSWD_CANCEL {
            get {
                return ResourceManager.GetString("GEN_LOGIN_NEW_PSWD_CANCEL", resourceCulture);
            }
        }

        public static string GEN_LOGIN_NEW_PSWD_CONFIRM {
            get {
                return ResourceManager.GetString("GEN_LOGIN_NEW_PSWD_CONFIRM", resourceCulture);
            }
        }

        public static string GEN_LOGIN_NEW_PSWD_SAVE {
            get {
                return ResourceManager.GetString("GEN_LOGIN_NEW_PSWD_SAVE", resourceCulture);
            }
        }

        public static string GEN_LOGIN_PAGE_CAPTION {
            get {
                return ResourceManager.GetString("GEN_LOGIN_PAGE_CAPTION", resourceCulture);
            }
        }

        public static string GEN_LOGIN_PSWD {
            get {
                return ResourceManager.GetString("GEN_LOGIN_PSWD", resourceCulture);
            }
        }

        public static string GEN_LOGIN_TO {
            get {
                return ResourceManager.GetString("GEN_LOGIN_TO", resourceCulture);
            }
        }

        public static string GEN_LOGIN_USER_ID {
            get {
                return ResourceManager.GetString("GEN_LOGIN_USER_ID", resourceCulture);
            }
        }

        /// <summary>
        /// The message properties read their keys the same way as the labels above, so a missing
        /// key gives null here too rather than an exception.
        /// </summary>
        public static string MSG_LOGIN_ADDR_BOOK_INCOMPATIBLE {
            get {
                return ResourceManager.GetString("MSG_LOGIN_ADDR_BOOK_INCOMPATIBLE", resourceCulture);
            }
        }

        public static string MSG_LOGIN_ADDR_BOOK_MISSING {
            get {
                return ResourceManager.GetString("MSG_LOGIN_ADDR_BOOK_MISSING", resourceCulture);
            }
        }

        public static string MSG_LOGIN_ADDR_BOOK_OLD {
            get {
                return ResourceManager.GetString("MSG_LOGIN_ADDR_BOOK_OLD", resourceCulture);
            }
        }

        public static string MSG_LOGIN_ADDR_BOOK_UPGRADED {
            get {
                return ResourceManager.GetString("MSG_LOGIN_ADDR_BOOK_UPGRADED", resourceCulture);
            }
        }

        public static string MSG_LOGIN_CANT_GET_AB_MASTER {
            get {
                return ResourceManager.GetString("MSG_LOGIN_CANT_GET_AB_MASTER", resourceCulture);
            }
        }

        public static string MSG_LOGIN_DB_UNAVAILABLE {
            get {
                return ResourceManager.GetString("MSG_LOGIN_DB_UNAVAILABLE", resourceCulture);
            }
        }

        public static string MSG_LOGIN_PORTAL_NOT_ENABLED {
            get {
                return ResourceManager.GetString("MSG_LOGIN_PORTAL_NOT_ENABLED", resourceCulture);
            }
        }

        public static string MSG_LOGIN_PSWD_FIRST_CHAR {
            get {
                return ResourceManager.GetString("MSG_LOGIN_PSWD_FIRST_CHAR", resourceCulture);
            }
        }

        public static string MSG_LOGIN_PSWD_RESTRICTION {
            get {
                return ResourceManager.GetString("MSG_LOGIN_PSWD_RESTRICTION", resourceCulture);
            }
        }

        public static string MSG_LOGIN_PSWD_UNMATCHED {
            get {
                return ResourceManager.GetString("MSG_LOGIN_PSWD_UNMATCHED", resourceCulture);
            }
        }

        public static string MSG_LOGIN_RESET_PSWD {
            get {
                return ResourceManager.GetString("MSG_LOGIN_RESET_PSWD", resourceCulture);
            }
        }

        public static string MSG_LOGIN_SUCCESS {
            get {
                return ResourceManager.GetString("MSG_LOGIN_SUCCESS", resourceCulture);
            }
        }

        public static string MSG_PSWD_UNABLE_TO_CHANGE {
            get {
                return ResourceManager.GetString("MSG_PSWD_UNABLE_TO_CHANGE", resourceCulture);
            }
        }

        /// <summary>
        /// The property name and the key string are written separately; renaming one without the
        /// other makes the lookup miss and return null.
        /// </summary>
        public static string MSG_SESSION_TIMEOUT {
            get {
                return ResourceManager.GetString("MSG_SESSION_TIMEOUT", resourceCulture);
            }
        }

        /// <summary>
        /// Like the others, this reads the resources again on each access, and caches nothing per
        /// culture itself.
        /// </summary>
        public static string MSG_SITE_NOT_ENABLED {
            get {
                return ResourceManager.GetString("MSG_SITE_NOT_ENABLED", resourceCulture);
            }
        }
    }
}
