/*
 * Turns a formula string into a flat list of tokens and defines the tree node that expressions are
 * built from. The tokenizer scans the text once, left to right. It emits quoted strings, bracketed
 * field names, unsigned numbers, case-insensitive keywords, and one- or two-character operators
 * and separators, each as a Token. On the first unreadable item it sets the caller's error and
 * returns the tokens gathered so far, so callers must check the error before using the list.
 * ExpressionTree nodes hold an operator, up to three child subtrees, a leaf token and a return
 * type, all starting empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Valraria.SharedUtilities.Calculation
{
    /// <summary>
    /// Token object
    /// </summary>
    class Token
    {
        /// <summary>
        /// Decides which payload is meaningful: m_numValue for numeric constants, m_strValue for
        /// string constants and field names, neither for operators, keywords and separators.
        /// </summary>
        public TokenType m_tokenType;
        public double m_numValue;
        public string m_strValue;
        /// <summary>
        /// Every constructor here leaves this null.
        /// </summary>
        public Field m_field;		// Pointer is required to reference the field when performing calculation

        /// <summary>
        /// Used for tokens with no payload, such as operators, keywords and separators.
        /// </summary>
        public Token(TokenType tokenType)
        {
            m_tokenType = tokenType;
            m_numValue = 0.0;
            m_strValue = "";
            m_field = null;
        }

        /// <summary>
        /// Used for CONST_NUM tokens; the string payload stays empty.
        /// </summary>
        public Token(TokenType tokenType, double numValue)
        {
            m_tokenType = tokenType;
            m_numValue = numValue;
            m_strValue = "";
            m_field = null;
        }

        /// <summary>
        /// Used for both CONST_STR and FIELD_UNKNOWN tokens; the text carries no quotes or
        /// brackets.
        /// </summary>
        public Token(TokenType tokenType, string strValue)
        {
            m_tokenType = tokenType;
            m_numValue = 0.0;
            m_strValue = strValue;
            m_field = null;
        }
    }

    /// <summary>
    /// Holds no state, so one instance can tokenize any number of formulas.
    /// </summary>
    class Tokenizer
    {
        public Tokenizer()
        {}

        private bool isWhitespace(char c)
        {
            // Only these four ASCII characters count; any other whitespace character reaches the
            // unrecognized-symbol error.
            return (c == ' ' || c == '\t' || c == '\r' || c == '\n');
        }

        private bool isDigit(char c)
        {
            // ASCII digits only.
            return (c >= '0' && c <= '9');
        }

        private bool isAlphabetic(char c)
        {
            // ASCII letters only, so keywords cannot contain digits or accented letters.
            return ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'));
        }

        /// <summary>
        /// Converts the string input into a vector of tokens.
        /// </summary>
        /// <param name="formula">Input formula</param>
        /// <param name="error">Error constant</param>
        /// <returns>List of tokens</returns>
        public List<Token> tokenize(string formula, ref UdfCalculation.ErrorConstant error)
        {
            //construct vector of tokens
            List<Token> tokens = new List<Token>();
            // Always indexes the next unread character.
            int strPos = 0;
            int strLen = formula.Length;
            char currChar = (char)0;
            char nextChar = (char)0;

            while (strPos < strLen)
            {
                // Consumes one character; nextChar is a lookahead that becomes 0 at the end of
                // input, so two-character operators never read past the string.
                currChar = formula[strPos++];
                nextChar = strPos < strLen ? formula[strPos] : (char)0;

                if (isWhitespace(currChar))
                {
                    //Nothing, loop will exit naturally
                }
                else if (currChar == '"')
                {
                    //parse a string, discard the leading and ending quotes
                    bool isClosed = false;
                    // Index just after the opening quote.
                    int start = strPos;
                    while (strPos < strLen && isClosed == false)
                    {
                        // There is no escape sequence: the first following quote closes the
                        // string. The closing quote is consumed, leaving strPos one past it.
                        isClosed = (formula[strPos++] == '"');
                    }
                    // An unterminated string also consumes the rest of the input before failing.
                    if (isClosed == false)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_UNMATCHED_DOUBLE_QUOTES;
                        return tokens;
                    }
                    // Length excludes the closing quote. For the text "ab" in quotes, start=1 and
                    // strPos ends at 4, giving Substring(1, 2) = ab. Two adjacent quotes give an
                    // empty string.
                    Token strToken = new Token(TokenType.CONST_STR, formula.Substring(start, strPos - start - 1));
                    tokens.Add(strToken);
                }
                else if (currChar == '[')
                {
                    // parse a field name, discard the leading and ending brackets
                    bool isClosed = false;
                    // Brackets do not nest: the first ']' ends the field name.
                    int start = strPos;
                    while (strPos < strLen && isClosed == false)
                    {
                        isClosed = (formula[strPos++] == ']');
                    }
                    if (isClosed == false)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_UNMATCHED_FIELDBRACE;
                        return tokens;
                    }
                    // The name is kept as FIELD_UNKNOWN text and is not matched to any field here.
                    Token strToken = new Token(TokenType.FIELD_UNKNOWN, formula.Substring(start, strPos - start - 1));
                    tokens.Add(strToken);
                }
                else if (isDigit(currChar) || (currChar == '.' && isDigit(nextChar)))
                {
                    // A leading '.' starts a number only when a digit follows it, as in .5.
                    // Numbers are always unsigned, and a '-' becomes OP_SUBTRACT.
                    double numValue = 0;
                    // Weight of the next fractional digit; it shrinks tenfold after each one.
                    double dPoint = .1;	// Start the decimal point at tenths placement.
                    bool hasDPoint = false;

                    // Steps back so the loop below re-reads the first character of the number.
                    strPos--;
                    // A second '.' ends the number, and the outer loop then reads it again. For
                    // 1.2.5 this yields 1.2 and then 0.5 as two tokens.
                    while (strPos < strLen && ((!hasDPoint && formula[strPos] == '.') || isDigit(formula[strPos])))
                    {
                        char ch = formula[strPos++];
                        // Found the decimal point, can't have another in this number !
                        if (ch == '.')
                        {
                            hasDPoint = true;
                        }
                        else if (hasDPoint)
                        {
                            // Subtracting 48 ('0') gives the digit value. For 3.25: 3, then +2*0.1
                            // = 3.2, then +5*0.01 = 3.25, subject to binary floating-point
                            // rounding.
                            numValue += (ch - (char)48) * dPoint;
                            dPoint *= 0.1;
                        }
                        else
                        {
                            // Each integer digit shifts the value left one decimal place.
                            numValue = (numValue * 10) + (ch - (char)48);
                        }
                    }

                    Token numberToken = new Token(TokenType.CONST_NUM, numValue);
                    tokens.Add(numberToken);
                }
                // parse the keywords
                else if (isAlphabetic(currChar))
                {
                    // Set to true so the loop runs at least once; the loop stops at the first
                    // character that is not part of the word and leaves that character unread.
                    bool isFinished = true;
                    // The first letter was already consumed, so the word starts one position back.
                    int start = strPos - 1;
                    while (strPos < strLen && isFinished != false)
                    {
                        // Underscores are allowed after the first letter, but a digit ends the
                        // word.
                        isFinished = (isAlphabetic(formula[strPos]) || formula[strPos] == '_');
                        if (isFinished)
                            strPos++;
                    }
                    // Upper-casing makes keyword matching case-insensitive, so if, If and IF are
                    // all the same keyword.
                    string abStr = (formula.Substring(start, strPos - start)).ToUpperInvariant();

                    Token newToken;
                    // Only the words listed below are accepted; any other word is an error rather
                    // than an identifier.
                    if (abStr.Equals("IF"))
                    {
                        newToken = new Token(TokenType.FUNCT_IF);
                    }
                    else if (abStr.Equals("AND"))
                    {
                        newToken = new Token(TokenType.OP_AND);
                    }
                    else if (abStr.Equals("OR"))
                    {
                        newToken = new Token(TokenType.OP_OR);
                    }
                    else if (abStr.Equals("NOT"))
                    {
                        newToken = new Token(TokenType.OP_NOT);
                    }
                    else if (abStr.Equals("ROUND"))
                    {
                        newToken = new Token(TokenType.FUNCT_ROUND);
                    }
                    else if (abStr.Equals("CEILING"))
                    {
                        newToken = new Token(TokenType.FUNCT_CEILING);
                    }
                    else if (abStr.Equals("FLOOR"))
                    {
                        newToken = new Token(TokenType.FUNCT_FLOOR);
                    }
                    else if (abStr.Equals("MID"))
                    {
                        newToken = new Token(TokenType.FUNCT_MID);
                    }
                    else if (abStr.Equals("SUBSTITUTE"))
                    {
                        newToken = new Token(TokenType.FUNCT_SUBSTITUTE);
                    }
                    else if (abStr.Equals("LEN"))
                    {
                        newToken = new Token(TokenType.FUNCT_LEN);
                    }
                    else if (abStr.Equals("SEARCH"))
                    {
                        newToken = new Token(TokenType.FUNCT_SEARCH);
                    }
                    else if (abStr.Equals("TEXT"))
                    {
                        newToken = new Token(TokenType.FUNCT_TEXT);
                    }
                    else if (abStr.Equals("VALUE"))
                    {
                        newToken = new Token(TokenType.FUNCT_VALUE);
                    }
                    else if (abStr.Equals("DATE"))
                    {
                        newToken = new Token(TokenType.FUNCT_DATE);
                    }
                    else if (abStr.Equals("DAY"))
                    {
                        newToken = new Token(TokenType.FUNCT_DAY);
                    }
                    else if (abStr.Equals("MONTH"))
                    {
                        newToken = new Token(TokenType.FUNCT_MONTH);
                    }
                    else if (abStr.Equals("YEAR"))
                    {
                        newToken = new Token(TokenType.FUNCT_YEAR);
                    }
                    else if (abStr.Equals("DAYOFWEEK"))
                    {
                        newToken = new Token(TokenType.FUNCT_DAYOFWEEK);
                    }
                    else
                    {
                        // The unknown word is not added; tokens before it are returned.
                        error = UdfCalculation.ErrorConstant.ERROR_KEYWORD_NOT_RECOGNIZED;
                        return tokens;
                    }

                    tokens.Add(newToken);
                }
                else if (currChar == '+')
                {
                    tokens.Add(new Token(TokenType.OP_ADD));
                }
                else if (currChar == '-')
                {
                    tokens.Add(new Token(TokenType.OP_SUBTRACT));
                }
                else if (currChar == '*')
                {
                    tokens.Add(new Token(TokenType.OP_MULTIPLY));
                }
                else if (currChar == '/')
                {
                    tokens.Add(new Token(TokenType.OP_DIVIDE));
                }
                else if (currChar == ',')
                {
                    tokens.Add(new Token(TokenType.SEP_COMMA));
                }
                else if (currChar == '(')
                {
                    tokens.Add(new Token(TokenType.SEP_LPAREN));
                }
                else if (currChar == ')')
                {
                    tokens.Add(new Token(TokenType.SEP_RPAREN));
                }
                else if (currChar == '<')
                {
                    // For <=, the extra increment skips the '=' that nextChar already examined.
                    if (nextChar == '=')
                    {
                        tokens.Add(new Token(TokenType.OP_LESSEQUAL));
                        strPos++;
                    }
                    else
                    {
                        tokens.Add(new Token(TokenType.OP_LESSTHAN));
                    }
                }
                else if (currChar == '>')
                {
                    // Same two-character handling as for '<'.
                    if (nextChar == '=')
                    {
                        tokens.Add(new Token(TokenType.OP_GREATEREQUAL));
                        strPos++;
                    }
                    else
                    {
                        tokens.Add(new Token(TokenType.OP_GREATERTHAN));
                    }
                }
                else if (currChar == '=' && nextChar == '=')
                {
                    tokens.Add(new Token(TokenType.OP_EQUAL));
                    strPos++;
                }
                else if (currChar == '!' && nextChar == '=')
                {
                    tokens.Add(new Token(TokenType.OP_NOTEQUAL));
                    strPos++;
                }
                else
                {
                    // Any character not handled above stops tokenizing; the list returned holds
                    // only the tokens before it.
                    error = UdfCalculation.ErrorConstant.ERROR_SYMBOL_NOT_RECOGNIZED;
                    return tokens;
                }
            }
            // loop done
            return tokens;
        }
    }

    /// <summary>
    /// A node whose operator, up to three children and leaf token together describe one part of an
    /// expression.
    /// </summary>
    class ExpressionTree
    {
        public ReturnType m_returnType;		// If we attempt to combine two different types on one node, return an error!

        public TokenType m_operator;		// Nodes don't have to have an operator, only inner node ones use it.
        public ExpressionTree m_left;	// Left data (usually an operand)
        public ExpressionTree m_mid;		// Middle data (IF funct only)
        public ExpressionTree m_right;	// Right data  (usually an operand)
        public Token m_token;		// For a leaf node that is a value, needs to store the token so we can receive the value when asked.

        /// <summary>
        /// Creates an empty node with no operator, no children, no token and an unknown return
        /// type; callers fill in the fields they need.
        /// </summary>
        public ExpressionTree()
        {
            m_operator = TokenType.NULL;
            m_left = null;
            m_mid = null;
            m_right = null;
            m_returnType = ReturnType.TYPE_UNKNOWN;
            m_token = null;
        }
    };
}
