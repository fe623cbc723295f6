/*
 * Holds the client version as constants, which callers compile into themselves.
 */
namespace QuaneTec.Client
{
    public static class Version
    {
        public const int Major = 2;
        public const int Minor = 13;
    }
}
