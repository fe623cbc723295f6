namespace Valraria.Data
{
    /// <summary>
    /// Database version information
    /// </summary>
    public class DatabaseVersion
    {
        /// <summary>
        /// Database schema version: major 17, minor 0, subminor 0.
        /// </summary>
        public const int Major = 17;
        public const int Minor = 0;
        public const int Subminor = 0;
    }
}
