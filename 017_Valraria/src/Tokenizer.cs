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
    /// Only meaningful for CONST_NUM tokens; the other constructors leave it at 0.0.
    /// </summary>
    public  double Number;
    /// <summary>
    /// Holds the unquoted string for CONST_STR and the bracket contents for FIELD_UNKNOWN; empty
    /// for every other token.
    /// </summary>
    public  string Text;
    /// <summary>
    /// No constructor here sets this, so every new token starts with it null.
    /// </summary>
    public  MetadataToken Operand;


    /// <summary>
    /// Create a new token of a specific type and value.
    /// </summary>
    /// <param name="s"> Token type </param>
    public Token(TokenType s)
    {
        this.Type = s;
        this.Number = 0.0;
        this.Text = "";
        this.Operand = null;
    }

    /// <summary>
    /// Create a new token of a specific type and value
    /// </summary>
    /// <param name="s"> Token type </param>
    /// <param name="as"> Numeric token value </param>
    public Token(TokenType s, double @as)
    {
        this.Type = s;
        this.Number = @as;
        this.Text = "";
        this.Operand = null;
    }

    /// <summary>
    /// Create a new token of a specific type and value
    /// </summary>
    /// <param name="s">Token type</param>
    /// <param name="as">String token value</param>
    public Token(TokenType s, string @as)
    {
        this.Type = s;
        this.Number = 0.0;
        this.Text = @as;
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
        return s >= '0' && s <= '9';
    }

    /// <summary>
    /// Find characters.
    /// </summary>
    /// <param name="s">Character</param>
    /// <returns>True if the character is a letter.</returns>
    private bool IsLetter(char s)
    {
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
    /// <param name="as">A reference variable where UdfCalculationEngine will find the type of any possible error.</param>
    /// <returns>A list that contains all the tokens needed to build an expression tree</returns>
    public List<Token> Tokenize(string s, ref Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant @as)
    {
        List<Token> by = new List<Token>();
        // An empty input skips the loop and returns an empty list, leaving the error reference
        // untouched.
        int tq = s.Length;
        int tr = 0;
        char @in;
        char @is = '\0';
        while (tr < tq)
        {
            // The index is advanced before the character is handled, so branches that re-read the
            // current character must step back or use the index minus one.
            @in = s[tr++];
            // A one-character lookahead, with '\0' past the end, lets two-character operators and
            // a leading '.' be recognised without reading beyond the string.
            @is = tr < tq ? s[tr] : '\0';
            if (!this.IsWhiteSpace(@in))
            {
                if (@in == '"')
                {
                    bool ts = false;
                    int tt = tr;
                    // There is no escape sequence, so the first following double quote always
                    // closes the text, and a quote can never appear inside a string constant.
                    while (tr < tq && !ts)
                        ts = s[tr++] == '"';
                    if (!ts)
                    {
                        @as = Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant.ERROR_UNMATCHED_DOUBLE_QUOTES;
                        // On error the tokens collected so far are returned, so callers must check
                        // the error reference rather than the list.
                        return by;
                    }
                    // The index now sits one past the closing quote, so the length drops that
                    // quote: for "ab" starting at index 0, tt is 1, tr is 4 and the text is "ab".
                    Token eng = new Token(TokenType.CONST_STR, s.Substring(tt, tr - tt - 1));
                    by.Add(eng);
                }
                else if (@in == '[')
                {
                    bool tv = false;
                    int tw = tr;
                    // Brackets do not nest, so the field name runs to the first ']' and may hold
                    // spaces or any other character.
                    while (tr < tq && !tv)
                        tv = s[tr++] == ']';
                    if (!tv)
                    {
                        @as = Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant.ERROR_UNMATCHED_FIELDBRACE;
                        return by;
                    }
                    // An empty reference "[]" yields a field token with empty text; it is not
                    // reported as an error.
                    Token enh = new Token(TokenType.FIELD_UNKNOWN, s.Substring(tw, tr - tw - 1));
                    by.Add(enh);
                }
                else if (this.IsDigit(@in) || @in == '.' && this.IsDigit(@is))
                {
                    double tx = 0.0;
                    double num = 0.1;
                    bool tz = false;
                    // The loop below must read the first character again, since the main loop
                    // already moved past it.
                    --tr;
                    char num1;
                    // Only the first '.' is taken, so "1.2.3" gives 1.2 and then a second number
                    // token for ".3". There is no exponent or sign, so a minus is always a
                    // separate operator token.
                    while (tr < tq && ((!tz && s[tr] == '.') || this.IsDigit(s[tr])))
                    {
                        num1 = s[tr++];
                        if (num1 == '.')
                        {
                            tz = true;
                        }
                        else if (tz)
                        {
                            // Each fractional digit is scaled by a falling power of ten: "2.45"
                            // gives 2 + 4*0.1 + 5*0.01. Because of binary rounding the result can
                            // differ slightly from a direct parse.
                            tx += (num1 - 48) * num;
                            num *= 0.1;
                        }
                        else
                            tx = (num1 - 48) + tx * 10.0;
                    }
                    Token eni = new Token(TokenType.CONST_NUM, tx);
                    by.Add(eni);
                }
                else if (this.IsLetter(@in))
                {
                    bool flag = true;
                    // The word starts at the letter already consumed. Later characters may be
                    // letters or '_', but never digits.
                    int index = tr - 1;
                    // While there are still char's and flag = true
                    while (tr < tq && flag)
                    {
                        // flag is made false when IsLetter is outside the bounds of the Token.
                        flag = this.IsLetter(s[tr]) || s[tr] == '_';
                        if (flag)
                            ++tr;
                    }
                    // The word is upper-cased with the invariant culture, so keyword matching
                    // ignores case and the current locale.
                    string token = s.Substring(index, tr - index).ToUpperInvariant();
                    Token eun;

                    // Check the token against the known keywords.
                    // An unknown keyword is reported as an error.
                    if (token.Equals(ResourceStringDecoder.LookupString(18806)))
                        eun = new Token(TokenType.FUNCT_IF);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18805)))
                        eun = new Token(TokenType.OP_AND);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18809)))
                        eun = new Token(TokenType.OP_OR);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18812)))
                        eun = new Token(TokenType.OP_NOT);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18784)))
                        eun = new Token(TokenType.FUNCT_ROUND);
                    else if (token.Equals(ResourceStringDecoder.LookupString(18794)))
                        eun = new Token(TokenType.FUNCT_CEILING);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20114)))
                        eun = new Token(TokenType.FUNCT_FLOOR);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20116)))
                        eun = new Token(TokenType.FUNCT_MID);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20120)))
                        eun = new Token(TokenType.FUNCT_SUBSTITUTE);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20103)))
                        eun = new Token(TokenType.FUNCT_LEN);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20107)))
                        eun = new Token(TokenType.FUNCT_SEARCH);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20146)))
                        eun = new Token(TokenType.FUNCT_TEXT);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20151)))
                        eun = new Token(TokenType.FUNCT_VALUE);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20153)))
                        eun = new Token(TokenType.FUNCT_DATE);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20130)))
                        eun = new Token(TokenType.FUNCT_DAY);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20134)))
                        eun = new Token(TokenType.FUNCT_MONTH);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20136)))
                        eun = new Token(TokenType.FUNCT_YEAR);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20141)))
                        eun = new Token(TokenType.FUNCT_DAYOFWEEK);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20187)))
                        eun = new Token(TokenType.FUNCT_UPPERCASE);
                    else if (token.Equals(ResourceStringDecoder.LookupString(20161)))
                        eun = new Token(TokenType.FUNCT_LOWERCASE);
                    else
                    {
                        // Any bare word that is not a keyword is an error, so field names must be
                        // written in brackets.
                        @as = Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant.ERROR_KEYWORD_NOT_RECOGNIZED;
                        return by;
                    }
                    by.Add(eun);
                }
                else if (@in == '+')
                    by.Add(new Token(TokenType.OP_ADD));
                else if (@in == '-')
                    by.Add(new Token(TokenType.OP_SUBTRACT));
                else if (@in == '*')
                    by.Add(new Token(TokenType.OP_MULTIPLY));
                else if (@in == '/')
                    by.Add(new Token(TokenType.OP_DIVIDE));
                else if (@in == ',')
                    by.Add(new Token(TokenType.SEP_COMMA));
                else if (@in == '(')
                    by.Add(new Token(TokenType.SEP_LPAREN));
                else if (@in == ')')
                    by.Add(new Token(TokenType.SEP_RPAREN));
                else if (@in == '<')
                {
                    // A following '=' is consumed as part of one token, so "<=" never gives "<"
                    // followed by a separate '='.
                    if (@is == '=')
                    {
                        by.Add(new Token(TokenType.OP_LESSEQUAL));
                        ++tr;
                    }
                    else
                        by.Add(new Token(TokenType.OP_LESSTHAN));
                }
                else if (@in == '>')
                {
                    if (@is == '=')
                    {
                        by.Add(new Token(TokenType.OP_GREATEREQUAL));
                        ++tr;
                    }
                    else
                        by.Add(new Token(TokenType.OP_GREATERTHAN));
                }
                else if (@in == '=' && @is == '=')
                {
                    by.Add(new Token(TokenType.OP_EQUAL));
                    ++tr;
                }
                else if (@in == '!' && @is == '=')
                {
                    by.Add(new Token(TokenType.OP_NOTEQUAL));
                    ++tr;
                }
                else
                {
                    // Else an unrecognizable character was encountered.
                    @as = Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant.ERROR_SYMBOL_NOT_RECOGNIZED;
                    return by;
                }
            }
        }
        // Reached only when the whole string was consumed without an error.
        return by;
    }
}
