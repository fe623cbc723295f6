/*
 * Adds context to a field value error for two error codes and uses the plain base message for all
 * other codes.
 */
namespace Valraria.Model
{
  public class MxOpportunityValueException : MxValueException
  {
    public MxOpportunityValueException(MxFieldSchema schema, string value, ErrorCode code) : base(schema, value, code)
    {
      this.value = value;
    }

    public override string Message
    {
      get
      {
        switch (ErrorCode)
        {
          case ErrorCode.InvalidCloseDate:
            // Close-date errors wrap the base message in an outer template. Currency-code errors
            // also append the rejected value.
            return string.Format(StringTableLoader.GetString(14036), base.Message);
          case ErrorCode.InvalidCurrencyCode:
            return string.Format(StringTableLoader.GetString(14074), base.Message, value);
          default:
            return base.Message;
        }
      }
    }
  }
}
