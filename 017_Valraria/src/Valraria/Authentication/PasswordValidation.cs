using System.Linq;

namespace Valraria.Authentication
{
    /// <summary>
    /// Password complexity: a minimum length and a minimum number of character sets (lower case, upper case, digits,
    /// others), set per address book in the configuration store ("Password Min Length",
    /// "Password Min Character Sets").
    /// </summary>
    public static class PasswordValidation
    {
        public const int DefaultPasswordMinLength = 8;
        public const int MinimumPasswordMinLength = 1;
        public const int MaximumPasswordMinLength = 64;
        public const int DefaultPasswordMinCharacterSets = 1;
        public const int MinimumPasswordMinCharacterSets = 1;
        public const int MaximumPasswordMinCharacterSets = 4;

        public static int CharacterSets(string password)
        {
            return (password.Any(char.IsLower) ? 1 : 0) + (password.Any(char.IsUpper) ? 1 : 0)
                 + (password.Any(char.IsDigit) ? 1 : 0) + (password.Any(c => !char.IsLetterOrDigit(c)) ? 1 : 0);
        }

        public static bool IsValid(string password, int minLength, int minCharacterSets)
        {
            return password != null && password.Length >= minLength && CharacterSets(password) >= minCharacterSets;
        }
    }
}
