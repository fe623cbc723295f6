/*
 * Holds one key/value entry with an action code that starts at 0; ActivationInterface writes each
 * entry as a Meta element with KeyType, StringValue and an _ActionCode attribute.
 */
namespace Valraria.SharedUtilities
{
    public class Meta
    {
        private string m_strKeyType;
        public string KeyType
        {
            get { return m_strKeyType; }
            set { m_strKeyType = value; }
        }

        private string m_strStringValue;
        public string StringValue
        {
            get { return m_strStringValue; }
            set { m_strStringValue = value; }
        }

        private int m_iActionCode = 0;
        public int ActionCode 
        { 
            get { return m_iActionCode; }
            set { m_iActionCode = value; } 
        }
    }
}
