/*
 * Turns expression text into a flat list of tokens for building an expression tree. Tokenize walks
 * the string once with a single index, and each branch recognizes one kind of token: quoted text,
 * a bracketed field name, an unsigned decimal number, a keyword word, or a one- or two-character
 * operator or separator. Each branch consumes its characters and appends a Token built with the
 * constructor that matches its payload. The private character tests choose the branch. At the
 * first malformed piece the method stores an error code in the caller's ref variable and returns
 * the tokens gathered so far, so callers must check that variable rather than the list.
 */
using System;
using System.Collections.Generic;
using Valraria.SharedUtilities.Calculation;


/// <summary>
/// Representation of a token
/// </summary>
internal  class Token
{
    // Public Properties
    public  TokenType Type;
    /// <summary>
    /// Value of a CONST_NUM token; the other constructors leave it at 0.0.
    /// </summary>
    public  double Number;
    /// <summary>
    /// Holds the content of quoted text or of a bracketed field name, without the delimiters; it
    /// stays empty for every other token kind.
    /// </summary>
    public  string Text;
    /// <summary>
    /// None of the constructors sets this, so it always starts null.
    /// </summary>
    public  MetadataToken Operand;


    /// <summary>
    /// Create a new token of a specific type and value.
    /// </summary>
    /// <param name="type"> Token type </param>
    public Token(TokenType type)
    {
        // Operator, separator and keyword tokens carry no payload, so Number and Text keep neutral
        // defaults here.
        this.Type = type;
        this.Number = 0.0;
        this.Text = "";
        this.Operand = null;
    }

    /// <summary>
    /// Create a new token of a specific type and value
    /// </summary>
    /// <param name="type"> Token type </param>
    /// <param name="number"> Numeric token value </param>
    public Token(TokenType type, double number)
    {
        this.Type = type;
        this.Number = number;
        this.Text = "";
        this.Operand = null;
    }

    /// <summary>
    /// Create a new token of a specific type and value
    /// </summary>
    /// <param name="type">Token type</param>
    /// <param name="text">String token value</param>
    public Token(TokenType type, string text)
    {
        this.Type = type;
        this.Number = 0.0;
        this.Text = text;
        this.Operand = null;
    }
}

/// <summary>
/// Converts a string into an array of tokens.
/// </summary>
internal class Tokenizer
{
    // Constructor.
    public Tokenizer()
    {
    }

    // Private Methods

    /// <summary>
    /// Find white space.
    /// </summary>
    /// <param name="s">Character </param>
    /// <returns>True if the character is white space.</returns>
    private bool IsWhiteSpace(char s)
    {
        // Only these four characters count as spacing; any other blank, such as a form feed or a
        // non-breaking space, falls through to the unrecognized-symbol error in Tokenize.
        switch (s)
        {
            case '\t':
            case '\n':
            case '\r':
            case ' ':
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Find digits.
    /// </summary>
    /// <param name="s">Character</param>
    /// <returns>True if the character is an digit.</returns>
    private bool IsDigit(char s)
    {
        // Only the ASCII digits pass, so other Unicode digits are rejected as symbols.
        return s >= '0' && s <= '9';
    }

    /// <summary>
    /// Find characters.
    /// </summary>
    /// <param name="s">Character</param>
    /// <returns>True if the character is a letter.</returns>
    private bool IsLetter(char s)
    {
        // Only the 52 ASCII letters pass, lowercase in this switch and uppercase in the nested
        // one, so accented or non-Latin letters end up as unrecognized symbols.
        switch (s)
        {
            case 'a':
            case 'b':
            case 'c':
            case 'd':
            case 'e':
            case 'f':
            case 'g':
            case 'h':
            case 'i':
            case 'j':
            case 'k':
            case 'l':
            case 'm':
            case 'n':
            case 'o':
            case 'p':
            case 'q':
            case 'r':
            case 's':
            case 't':
            case 'u':
            case 'v':
            case 'w':
            case 'x':
            case 'y':
            case 'z':
                return true;
            default:
                switch (s)
                {
                    case 'A':
                    case 'B':
                    case 'C':
                    case 'D':
                    case 'E':
                    case 'F':
                    case 'G':
                    case 'H':
                    case 'I':
                    case 'J':
                    case 'K':
                    case 'L':
                    case 'M':
                    case 'N':
                    case 'O':
                    case 'P':
                    case 'Q':
                    case 'R':
                    case 'S':
                    case 'T':
                    case 'U':
                    case 'V':
                    case 'W':
                    case 'X':
                    case 'Y':
                    case 'Z':
                        return true;
                    default:
                        return false;
                }
        }
    }

    // Public methods

    /// <summary>
    /// Launches the tokenizing process
    /// </summary>
    /// <param name="s">The string that contains the expression to be tokenized</param>
    /// <param name="error">A reference variable where UdfCalculationEngine will find the type of any possible error.</param>
    /// <returns>A list that contains all the tokens needed to build an expression tree</returns>
    public List<Token> Tokenize(string s, ref Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant error)
    {
        // Tokens are appended in source order; on error this partial list is returned as it
        // stands.
        List<Token> tokens = new List<Token>();
        // A null string throws here on the Length access; an empty string skips the loop and
        // returns an empty list without touching the error.
        int length = s.Length;
        int position = 0;
        char current;
        char next = '\0';
        while (position < length)
        {
            // After this step position already points past current, so branches that read further
            // start from the character after it.
            current = s[position++];
            // One character of lookahead; '\0' past the end means no two-character operator can
            // match on the last character.
            next = position < length ? s[position] : '\0';
            if (!this.IsWhiteSpace(current))
            {
                if (current == '"')
                {
                    // closed records whether the closing quote was found before the end of the
                    // string.
                    bool closed = false;
                    int start = position;
                    // Scans to the next double quote; there is no escape, so quoted text cannot
                    // itself contain a quote, and position ends one past the closing quote.
                    while (position < length && !closed)
                        closed = s[position++] == '"';
                    if (!closed)
                    {
                        error = Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant.ERROR_UNMATCHED_DOUBLE_QUOTES;
                        return tokens;
                    }
                    // The index now sits one past the closing quote, so the length drops that
                    // quote: for "ab" starting at index 0, start is 1, position is 4 and the text is "ab".
                    Token textToken = new Token(TokenType.CONST_STR, s.Substring(start, position - start - 1));
                    tokens.Add(textToken);
                }
                else if (current == '[')
                {
                    bool closed = false;
                    int start = position;
                    while (position < length && !closed)
                        closed = s[position++] == ']';
                    if (!closed)
                    {
                        error = Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant.ERROR_UNMATCHED_FIELDBRACE;
                        return tokens;
                    }
                    // Sliced like quoted text: both brackets are dropped and there is no nesting,
                    // so "[a[b]" gives the field text "a[b".
                    Token fieldToken = new Token(TokenType.FIELD_UNKNOWN, s.Substring(start, position - start - 1));
                    tokens.Add(fieldToken);
                }
                else if (this.IsDigit(current) || current == '.' && this.IsDigit(next))
                {
                    // A number starts at a digit or at a point followed by a digit, so ".5" is a
                    // number but a lone "." is not. There is no sign or exponent: "-3" yields a
                    // subtract token and then 3.
                    double value = 0.0;
                    double scale = 0.1;
                    bool pointSeen = false;
                    // Steps back so the loop re-reads the first character, which may be the point
                    // itself.
                    --position;
                    char character;
                    // At most one point is taken and a second one ends the number, so "1.2.3"
                    // gives 1.2 and then .3 as a separate number, while "3." is read as 3.
                    while (position < length && ((!pointSeen && s[position] == '.') || this.IsDigit(s[position])))
                    {
                        character = s[position++];
                        if (character == '.')
                        {
                            pointSeen = true;
                        }
                        else if (pointSeen)
                        {
                            // 48 is the code of '0', so character - 48 is the digit's value. Each
                            // fractional digit is weighted by scale, 0.1, then 0.01 and so on:
                            // "12.5" builds 1, then 12, then adds 5 * 0.1 for 12.5.
                            value += (character - 48) * scale;
                            scale *= 0.1;
                        }
                        else
                            value = (character - 48) + value * 10.0;
                    }
                    Token numberToken = new Token(TokenType.CONST_NUM, value);
                    tokens.Add(numberToken);
                }
                else if (this.IsLetter(current))
                {
                    // A word begins with a letter and continues with letters or underscores; a
                    // digit ends it, so "ab1" gives the word "AB", and the 1 is read afterwards as
                    // a number.
                    bool inWord = true;
                    // index marks the first letter, which was already consumed as current.
                    int index = position - 1;
                    // While there are still char's and inWord = true
                    while (position < length && inWord)
                    {
                        // inWord is made false when IsLetter is outside the bounds of the Token.
                        inWord = this.IsLetter(s[position]) || s[position] == '_';
                        if (inWord)
                            ++position;
                    }
                    // Uppercased with the invariant culture so keywords match whatever their case
                    // in the input.
                    string token = s.Substring(index, position - index).ToUpperInvariant();
                    Token keywordToken;

                    // Check the token against the known keywords.
                    // An unknown keyword is reported as an error.
                    if (token.Equals(ResourceStringDecoder.LookupString(18806)))
                        keywordToken = new Token(TokenType.FUNCT_IF);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18805)))
                        keywordToken = new Token(TokenType.OP_AND);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18809)))
                        keywordToken = new Token(TokenType.OP_OR);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18812)))
                        keywordToken = new Token(TokenType.OP_NOT);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18784)))
                        keywordToken = new Token(TokenType.FUNCT_ROUND);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18794)))
                        keywordToken = new Token(TokenType.FUNCT_CEILING);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20114)))
                        keywordToken = new Token(TokenType.FUNCT_FLOOR);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20116)))
                        keywordToken = new Token(TokenType.FUNCT_MID);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20120)))
                        keywordToken = new Token(TokenType.FUNCT_SUBSTITUTE);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20103)))
                        keywordToken = new Token(TokenType.FUNCT_LEN);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20107)))
                        keywordToken = new Token(TokenType.FUNCT_SEARCH);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20146)))
                        keywordToken = new Token(TokenType.FUNCT_TEXT);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20151)))
                        keywordToken = new Token(TokenType.FUNCT_VALUE);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20153)))
                        keywordToken = new Token(TokenType.FUNCT_DATE);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20130)))
                        keywordToken = new Token(TokenType.FUNCT_DAY);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20134)))
                        keywordToken = new Token(TokenType.FUNCT_MONTH);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20136)))
                        keywordToken = new Token(TokenType.FUNCT_YEAR);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20141)))
                        keywordToken = new Token(TokenType.FUNCT_DAYOFWEEK);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20187)))
                        keywordToken = new Token(TokenType.FUNCT_UPPERCASE);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20161)))
                        keywordToken = new Token(TokenType.FUNCT_LOWERCASE);
                    else
                    {
                        // Every bare word must be one of the keywords above, so a field name is
                        // only accepted when it is written in brackets.
                        error = Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant.ERROR_KEYWORD_NOT_RECOGNIZED;
                        return tokens;
                    }
                    tokens.Add(keywordToken);
                }
                else if (current == '+')
                    tokens.Add(new Token(TokenType.OP_ADD));
                else if (current == '-')
                    tokens.Add(new Token(TokenType.OP_SUBTRACT));
                else if (current == '*')
                    tokens.Add(new Token(TokenType.OP_MULTIPLY));
                else if (current == '/')
                    tokens.Add(new Token(TokenType.OP_DIVIDE));
                else if (current == ',')
                    tokens.Add(new Token(TokenType.SEP_COMMA));
                else if (current == '(')
                    tokens.Add(new Token(TokenType.SEP_LPAREN));
                else if (current == ')')
                    tokens.Add(new Token(TokenType.SEP_RPAREN));
                else if (current == '<')
                {
                    // A two-character operator consumes the lookahead with the extra increment, so
                    // "<=" gives one token instead of '<' followed by an error on '='.
                    if (next == '=')
                    {
                        tokens.Add(new Token(TokenType.OP_LESSEQUAL));
                        ++position;
                    }
                    else
                        tokens.Add(new Token(TokenType.OP_LESSTHAN));
                }
                else if (current == '>')
                {
                    if (next == '=')
                    {
                        tokens.Add(new Token(TokenType.OP_GREATEREQUAL));
                        ++position;
                    }
                    else
                        tokens.Add(new Token(TokenType.OP_GREATERTHAN));
                }
                else if (current == '=' && next == '=')
                {
                    // A single '=' is not an operator and falls through to the unrecognized-symbol
                    // error, and so does a lone '!'.
                    tokens.Add(new Token(TokenType.OP_EQUAL));
                    ++position;
                }
                else if (current == '!' && next == '=')
                {
                    tokens.Add(new Token(TokenType.OP_NOTEQUAL));
                    ++position;
                }
                else
                {
                    // Else an unrecognizable character was encountered.
                    error = Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant.ERROR_SYMBOL_NOT_RECOGNIZED;
                    // As with the other errors, the tokens read before the bad character are
                    // returned together with the error code.
                    return tokens;
                }
            }
        }
        // On success the error variable is never written, so it keeps whatever value the caller
        // set before the call.
        return tokens;
    }
}
