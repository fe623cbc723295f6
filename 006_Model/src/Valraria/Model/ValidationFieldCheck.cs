/*
 * Pairs a field ID with a mandatory flag, which the constructor stores inside a nested
 * ValidationContents instance.
 */
namespace Valraria.Model
{
    public class ValidationFieldCheck 
    {
        public string FID;
        public ValidationContents Contents;
        public ValidationFieldCheck(string FID, bool Mandatory)
        {
            this.FID = FID;
            Contents = new ValidationContents {Mandatory = Mandatory};
        }
        public class ValidationContents
        {
            public bool Mandatory { get; set; }
        }
    }
}
