namespace Valraria.SharedUtilities.Calculation
{
    /// <summary>
    /// Tokens are numbered implicitly from 0, so inserting a member shifts every later value; add
    /// new tokens only before NULL.
    /// </summary>
    public enum TokenType : int
    {
        FUNCT_IF = 0,
        OP_AND,
        OP_OR,
        OP_NOT,
        CONST_NUM,
        CONST_STR,
        OP_ADD,
        OP_SUBTRACT,
        OP_MULTIPLY,
        OP_DIVIDE,
        OP_LESSTHAN,
        OP_GREATERTHAN,
        OP_EQUAL,
        OP_NOTEQUAL,
        OP_LESSEQUAL,
        OP_GREATEREQUAL,
        SEP_COMMA,
        SEP_LPAREN,
        SEP_RPAREN,
        FIELD_NUM,
        FIELD_STR,
        FIELD_DATE,
        /// <summary>
        /// FIELD_UNKNOWN is a field whose type is not known at parse time, so its type is resolved
        /// at evaluation.
        /// </summary>
        FIELD_UNKNOWN,	// For fields known to exist in the scheme, but that we don't know if they are numeric or strings.
        FUNCT_ROUND,
        FUNCT_CEILING,
        FUNCT_FLOOR,
        FUNCT_MID,
        FUNCT_SUBSTITUTE,
        FUNCT_LEN,
        FUNCT_SEARCH,
        FUNCT_TEXT,
        FUNCT_VALUE,
        FUNCT_DATE,
        FUNCT_DAY,
        FUNCT_MONTH,
        FUNCT_YEAR,
        FUNCT_DAYOFWEEK,
        FUNCT_UPPERCASE,
        FUNCT_LOWERCASE,
        /// <summary>
        /// NULL sits at 1000, well clear of the implicit range, so that range can grow without
        /// colliding with it.
        /// </summary>
        NULL = 1000
    };
}
