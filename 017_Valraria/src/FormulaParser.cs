/*
 * Turns formula text into a typed expression tree. ParseFormula tokenizes the text, resolves each
 * unknown field token through LookupCache after checking that the user may read it, and hands the
 * token list to BuildExpressionTree. BuildExpressionTree reads alternating operands and binary
 * operators and combines them with an operator stack ordered by getOperatorPrecedence.
 * ParseOperand handles one operand at a time and recurses into BuildExpressionTree for bracketed
 * sub-expressions and function arguments. Each node gets a ResultType as it is built, and type
 * errors come back through ref ErrorConstant values that callers expect to hold NO_ERROR on entry,
 * since callees only write them on failure. The two Append methods separately rewrite bracketed
 * field text, using the same cache key that the constructor stores.
 */
using System.Collections.Generic;
using BridaTix;

using Valraria.SharedUtilities.Calculation;
using static Valraria.SharedUtilities.Calculation.UdfCalculation;

/// <summary>
/// Parses formula expressions made of constants, fields, operators and functions
/// and checks the data types of their operands and arguments.
/// </summary>
internal class FormulaParser
{
    /// <summary>
    /// Key returned by LookupCache.GetConnectionKey in the constructor; every LookupCache lookup
    /// below passes it, so all of this parser's field resolution uses the same key.
    /// </summary>
    private string moexeDirectory;

    public FormulaParser(string maxIniDir, IMaHost maHost)
    {
        // Loading is requested before the key is fetched, and both calls get the same directory
        // and host, so every later lookup through moexeDirectory runs after the load call.
        LookupCache.EnsureCacheLoaded(maxIniDir, maHost);
        moexeDirectory = LookupCache.GetConnectionKey(maxIniDir, maHost);
    }

    /// <summary>
    /// Replaces every bracketed field reference in the expression by the field found in the cache
    /// </summary>
    public bool TryAppendExpandedFields(string s, ref string o, TableID tableID)
    {
        // o is reset first, so text the caller passed in is discarded; on a false return o holds
        // only what was built before the failing field.
        o = "";
        // nIndex marks the first character of s not yet copied to o.
        int nIndex = 0;

        while (true)
        {
            // The search for '[' starts at nIndex, so text already copied is never scanned again.
            int nStartingBracket = s.IndexOf('[', nIndex);

            if (nStartingBracket < 0)
                break;

            // The search for ']' starts at the '[' itself, so the bracketed text runs to the first
            // ']' and may itself contain '[' characters.
            int nEndingBracket = s.IndexOf(']', nStartingBracket);

            // A '[' with no closing ']' ends the loop; the final append then copies everything
            // from nIndex, including that '[', unchanged.
            if (nEndingBracket < 0)
                break;

            // got the bracket, so here we go
            o = o + s.Substring(nIndex, nStartingBracket - nIndex + 1);
            // The length end - start - 1 leaves out both brackets: for s = "a[12]" the start is 1,
            // the end is 4 and the text is "12".
            string fieldid = s.Substring(nStartingBracket + 1, nEndingBracket - nStartingBracket - 1);
            string fieldname = "";

            // The first bracketed text the cache cannot resolve stops the whole rewrite with
            // false.
            if (!LookupCache.TryGetField(fieldid, tableID, moexeDirectory, ref fieldname))
                return false;

            o = o + fieldname;
            o = o + "]";

            // Resuming after ']' makes the next pass copy the text between this field and the next
            // '['. For example, s = "x[1]+[2]" with lookups giving A and B grows o to "x[A]" and
            // then to "x[A]+[B]".
            nIndex = nEndingBracket + 1;
        }

        // Copies the tail after the last handled ']', or the whole string when there is no
        // complete bracket pair.
        o = o + s.Substring(nIndex);
        return true;
    }

    /// <summary>
    /// Replaces every bracketed field name in the expression by its cached equivalent
    /// </summary>
    public bool AppendExpandedFields(ref string o, string s, TableID tableID)
    {
        // Uses the same bracket walk as TryAppendExpandedFields, with the output parameter first
        // and a different lookup; o is reset, so earlier content is lost.
        o = "";
        int nIndex = 0;

        while (true)
        {
            int nStartingBracket = s.IndexOf('[', nIndex);

            if (nStartingBracket < 0)
                break;

            int nEndingBracket = s.IndexOf(']', nStartingBracket);

            if (nEndingBracket < 0)
                break;

            // got the bracket, so here we go
            o = o + s.Substring(nIndex, nStartingBracket - nIndex + 1);
            // The bracketed text goes to TryGetFieldName, and whatever that call fills into
            // fieldid replaces it in the output.
            string fieldname = s.Substring(nStartingBracket + 1, nEndingBracket - nStartingBracket - 1);
            string fieldid = "";

            // A failed lookup does not stop the walk; the literal "Unrecognized" goes between the
            // brackets instead, so "[p]+[q]" with p unknown starts "[Unrecognized]+[". This method
            // never returns false.
            if (!LookupCache.TryGetFieldName(ref fieldid, tableID, fieldname, moexeDirectory))
                fieldid = "Unrecognized";
            o = o + fieldid + "]";

            nIndex = nEndingBracket + 1;
        }

        // Tail copy as in TryAppendExpandedFields; an unclosed '[' and the text after it are kept
        // as they are.
        o = o + s.Substring(nIndex);
        return true;
    }

    /// <summary>
    /// Tokenizes the formula, resolves its fields and builds the expression tree
    /// </summary>
    public ExpressionNode ParseFormula(string s, TableID tableID, ref ErrorConstant retVal, string userId, IMaHost maHost, string ini)
    {
        // retVal is cleared first because every later step writes it only on failure and is then
        // tested against NO_ERROR.
        retVal = ErrorConstant.NO_ERROR;
        Tokenizer tokenizer = new Tokenizer();
        // The tokenizer reports its own errors through retVal, and no tree is built from a list it
        // rejected.
        List<Token> tokenList = tokenizer.Tokenize(s, ref retVal);

        if (retVal != ErrorConstant.NO_ERROR)
        {
            return null;
        }

        // Field tokens must be resolved before the tree is built, because ParseOperand accepts
        // only FIELD_NUM, FIELD_STR and FIELD_DATE. A FIELD_UNKNOWN token falls to its default
        // branch and fails.
        foreach (Token e in tokenList)
        {
            // Tokens of other kinds stay as the tokenizer produced them.
            if (e.Type != TokenType.FIELD_UNKNOWN)
                continue;

            string mstrFieldName = e.Text;

            // The lookup uses the token's text within tableID, together with the key the
            // constructor stored.
            MetadataToken field = LookupCache.FindCachedField(mstrFieldName, tableID, moexeDirectory);
            // The first unknown field aborts the parse, and later tokens are not examined.
            if (field == null)
            {
                retVal = ErrorConstant.ERROR_FIELD_NOT_RECOGNIZED;
                return null;
            }

            // Authorization is checked only after the field is found, so an unknown field reports
            // ERROR_FIELD_NOT_RECOGNIZED and not an access error. The check runs for every
            // occurrence, including repeated ones.
            if (!field.IsAuthorized(userId, maHost, ini))
            {
                retVal = ErrorConstant.ERROR_NEED_FULL_ACCESS_TO_FIELD;
                return null;
            }

            // The token takes the kind the cached field reports, which decides how ParseOperand
            // types it. It also gets a new MetadataToken constructed from the cached one.
            e.Type = field.TokenKind;
            e.Operand = new MetadataToken(field);
        }

        // The whole list, from position 0 up to Count, is parsed as one expression; end is
        // exclusive throughout the parser.
        return BuildExpressionTree(tokenList, 0, tokenList.Count, ref retVal);
    }

    #region ParseTree Rule functions

    /// <summary>
    /// Splits the arguments of a function call into 3 parts
    /// </summary>
    public void ParseThreeArguments(List<Token> tokenList, ref int index, ref int end, ref ExpressionNode child1Expression, ref ExpressionNode child2Expression, ref ExpressionNode child3Expression, ref ErrorConstant retVal, out ErrorConstant retVal1, out ErrorConstant retVal2)
    {
        // Three codes are kept so that callers can report errors in argument order, interleaved
        // with their type checks: retVal covers the first argument, retVal1 the second and retVal2
        // the third. A later code stays NO_ERROR when an earlier argument has already failed.
        retVal = ErrorConstant.NO_ERROR;
        retVal1 = ErrorConstant.NO_ERROR;
        retVal2 = ErrorConstant.NO_ERROR;

        // find the first "("
        if (end - index <= 1 || tokenList[index + 1].Type != TokenType.SEP_LPAREN)
        {
            // index points at the function token, so at least two tokens are needed for index + 1,
            // the expected '(', to lie inside the range.
            retVal = ErrorConstant.ERROR_LPAREN_EXPECTED;
            return;
        }

        // From here index points at '(' and the argument searches start just after it.
        index++;

        // The matching ')' bounds the comma searches, so commas inside nested brackets or after
        // the call are never taken as separators here.
        int iMatchingBracketIndex = MatchLeftSeperators(tokenList, index + 1, end, TokenType.SEP_RPAREN);

        if (iMatchingBracketIndex == -1)
        {
            retVal = ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;  // no matching right bracket
            return;
        }

        int iCommaIndex1 = MatchLeftSeperators(tokenList, index + 1, iMatchingBracketIndex, TokenType.SEP_COMMA);

        if (iCommaIndex1 == -1)
        {
            retVal = ErrorConstant.ERROR_COMMA_EXPECTED;    // no matching comma
            return;
        }

        // Example: the tokens IF ( a , b , c ) at positions 0..7 give the ')' at 7 and commas at 3
        // and 5, so the argument ranges are [2,3), [4,5) and [6,7). No comma after the second is
        // looked for; any extra one stays in the third range and is rejected when that range is
        // parsed.
        int iCommaIndex2 = MatchLeftSeperators(tokenList, iCommaIndex1 + 1, iMatchingBracketIndex, TokenType.SEP_COMMA);

        if (iCommaIndex2 == -1)
        {
            retVal = ErrorConstant.ERROR_COMMA_EXPECTED;     // no matching comma
            return;
        }

        // Each argument is a full expression over its own half-open range; an empty range, as in
        // f(a,,b), yields ERROR_EMPTY_EXPRESSION.
        child1Expression = BuildExpressionTree(tokenList, index + 1, iCommaIndex1, ref retVal);

        if (retVal != ErrorConstant.NO_ERROR)
        {
            return;
        }

        // The second argument is parsed only after the first succeeded. It writes its error to
        // retVal1, so the caller can check the first argument's type before reporting that error.
        child2Expression = BuildExpressionTree(tokenList, iCommaIndex1 + 1, iCommaIndex2, ref retVal1);

        if (retVal1 != ErrorConstant.NO_ERROR)
        {
            return;
        }

        // Likewise, the third argument is parsed only after the second succeeded.
        child3Expression = BuildExpressionTree(tokenList, iCommaIndex2 + 1, iMatchingBracketIndex, ref retVal2);

        if (retVal2 != ErrorConstant.NO_ERROR)
        {
            return;
        }

        // On success index moves past the closing ')', so BuildExpressionTree can read an operator
        // next. On failures after the '(' check, index is left at '('.
        index = iMatchingBracketIndex + 1;
    }

    /// <summary>
    /// Splits the arguments of a function call into 2 parts
    /// </summary>
    public void ParseTwoArguments(List<Token> tokenList, ref int index, ref int end, ref ExpressionNode child1Expression, ref ExpressionNode child2Expression, ref ErrorConstant retVal, out ErrorConstant retVal1)
    {
        // Same scheme as ParseThreeArguments with one comma: retVal covers the first argument and
        // retVal1 the second.
        retVal = ErrorConstant.NO_ERROR;
        retVal1 = ErrorConstant.NO_ERROR;

        int iLengthOfExpression = end - index;

        if (iLengthOfExpression <= 0 || tokenList[index + 1].Type != TokenType.SEP_LPAREN)
        {
            retVal = ErrorConstant.ERROR_LPAREN_EXPECTED;
            return;
        }

        // index moves onto '(', so the bracket search and the first argument start just after it.
        index++;

        int iMatchingBracketIndex = MatchLeftSeperators(tokenList, index + 1, end, TokenType.SEP_RPAREN);

        if (iMatchingBracketIndex == -1)
        {
            retVal = ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;  // no matching right bracket
            return;
        }

        // Only the first depth-0 comma is located. Callers run IsTwoArgumentCall first to make
        // sure there is no second one.
        int iCommaIndex1 = MatchLeftSeperators(tokenList, index + 1, iMatchingBracketIndex, TokenType.SEP_COMMA);

        if (iCommaIndex1 == -1)
        {
            retVal = ErrorConstant.ERROR_COMMA_EXPECTED;    // no matching comma
            return;
        }

        // Example: ROUND ( ( 1 ) , 2 ) at positions 0..7 gives the ')' at 7, because the inner ')'
        // at 4 closes depth 1. The comma is at 5, and the ranges are [2,5) for (1) and [6,7) for
        // 2.
        child1Expression = BuildExpressionTree(tokenList, index + 1, iCommaIndex1, ref retVal);

        if (retVal != ErrorConstant.NO_ERROR)
        {
            return;
        }

        child2Expression = BuildExpressionTree(tokenList, iCommaIndex1 + 1, iMatchingBracketIndex, ref retVal1);

        if (retVal1 != ErrorConstant.NO_ERROR)
        {
            return;
        }

        // index moves past the call only on success.
        index = iMatchingBracketIndex + 1;
    }

    /// <summary>
    /// Takes a value encapsulated in a set of brackets as the only argument of a function call
    /// </summary>
    public void ParseSingleArgument(List<Token> tokenList, ref int index, ref int end, ref ExpressionNode child1Expression, ref ErrorConstant retVal)
    {
        // Serves one-argument calls and the one-argument forms of ROUND, CEILING, FLOOR and TEXT.
        // It does not look for commas, so a comma inside the brackets reaches BuildExpressionTree
        // and fails there as a non-operator.
        retVal = ErrorConstant.NO_ERROR;

        int iLengthOfExpression = end - index;

        if (iLengthOfExpression <= 1 || tokenList[index + 1].Type != TokenType.SEP_LPAREN)
        {
            retVal = ErrorConstant.ERROR_LPAREN_EXPECTED;
            return;
        }

        index++;

        // The whole span up to the matching ')' is the argument: LEN ( ( a ) ) at positions 0..5
        // gives the ')' at 5 and the range [2,5).
        int iMatchingBracketIndex = MatchLeftSeperators(tokenList, index + 1, end, TokenType.SEP_RPAREN);

        if (iMatchingBracketIndex == -1)
        {
            retVal = ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;  // no matching right bracket
            return;
        }

        child1Expression = BuildExpressionTree(tokenList, index + 1, iMatchingBracketIndex, ref retVal);

        if (retVal != ErrorConstant.NO_ERROR)
        {
            return;
        }

        // index lands just after the call.
        index = iMatchingBracketIndex + 1;
    }

    #endregion

    #region ParsingRules

    /// <summary>
    /// Determines whether the function call has exactly two arguments
    /// </summary>
    public bool IsTwoArgumentCall(List<Token> tokenList, int index, int end)
    {
        // A read-only probe following the same steps as ParseTwoArguments; index is a by-value
        // copy, so the caller's position does not move.
        int iLengthOfExpression = end - index;

        // Fewer than two tokens cannot hold a name followed by '('.
        if (iLengthOfExpression <= 1)
            return false;

        // find the first "("
        if (tokenList[index + 1].Type != TokenType.SEP_LPAREN)
            return false;

        index++;
        // find the matching ")"
        int iMatchingBracketIndex = MatchLeftSeperators(tokenList, index + 1, end, TokenType.SEP_RPAREN);

        // An unmatched '(' makes this false, and the caller's other branch then reports the
        // bracket error while parsing.
        if (iMatchingBracketIndex == -1)
            return false;  // no matching bracket

        int iCommaIndex1 = MatchLeftSeperators(tokenList, index + 1, iMatchingBracketIndex, TokenType.SEP_COMMA);

        // No comma means a one-argument call such as ROUND(x).
        if (iCommaIndex1 == -1)
            return false;	// no matching comma

        int iCommaIndex2 = MatchLeftSeperators(tokenList, iCommaIndex1 + 1, iMatchingBracketIndex, TokenType.SEP_COMMA);

        // True only when the brackets hold exactly one depth-0 comma: ROUND(x, 2) gives true, and
        // MID(s, 1, 2) gives false because a second comma is found.
        return iCommaIndex2 == -1;
    }

    /// <summary>
    /// Takes a list of tokens and orders the expression into a parse tree by operator precedence
    /// </summary>
    public ExpressionNode BuildExpressionTree(List<Token> tokenList, int index, int end, ref ErrorConstant ErrorCode)
    {
        // An empty range is how a missing operand shows up; "()" and ROUND() both reach here with
        // index equal to end.
        if (index == end)
        {
            ErrorCode = ErrorConstant.ERROR_EMPTY_EXPRESSION;
            return null;
        }

        // This is a two-stack precedence parse: operandStack holds finished subtrees, and
        // operatorStack holds binary operators still waiting for their right side. Both stacks are
        // local, so each recursive call for brackets or arguments has its own.
        Stack<ExpressionNode> operandStack = new Stack<ExpressionNode>();
        Stack<Token> operatorStack = new Stack<Token>();

        // first term
        ExpressionNode operand = ParseOperand(tokenList, ref index, ref end, ref ErrorCode);

        // ErrorCode must already hold NO_ERROR on entry. ParseOperand writes it only on failure,
        // and otherwise this test would stop after the first operand.
        if (ErrorCode != ErrorConstant.NO_ERROR)
        {
            return null;
        }

        operandStack.Push(operand);

        // loop until found all operands and operators
        while (index < end)
        {
            // After an operand the next token must be a binary operator; index moves past it
            // before the checks.
            Token operatorToken = tokenList[index++];

            // An operator that is the last token of the range, as in "1 +", leaves no right
            // operand.
            if (index == end)
            {
                ErrorCode = ErrorConstant.ERROR_FUNCTION_OR_VALUE_OR_UNARY_OPERATOR_EXPECTED;
                return null;
            }

            // Anything else in operator position fails, such as two operands in a row ("1 2") or a
            // ',' left inside an argument range.
            if (!isOperatorExpression(operatorToken.Type))
            {
                ErrorCode = ErrorConstant.ERROR_OPERATOR_EXPECTED;
                return null;
            }

            // A '-' or NOT in this position is taken by ParseOperand as a unary operator, so "1 -
            // -2" is accepted.
            operand = ParseOperand(tokenList, ref index, ref end, ref ErrorCode);

            if (ErrorCode != ErrorConstant.NO_ERROR)
            {
                return null;
            }

            // resolve any operators of greater or equal precedence on lhs
            if (operatorStack.Count != 0 && !isLowerPrecedence(operatorToken.Type, operatorStack.Peek().Type))
            {
                // Reduction continues while the stacked operator binds at least as tightly as the
                // new one, and equal levels reduce too, so 1 - 2 - 3 becomes (1 - 2) - 3. The new
                // operand is not pushed yet, so the two popped operands are the ones left of
                // operatorToken.
                while (operatorStack.Count > 0 && isHigherEqualPrecedence(operatorStack.Peek().Type, operatorToken.Type))
                {
                    Token opToken = operatorStack.Pop();
                    ExpressionNode rightOperand = operandStack.Pop();
                    ExpressionNode leftOperand = operandStack.Pop();

                    // Binary nodes keep the left operand in Left and the right operand in Next;
                    // Right is not set for them.
                    ExpressionNode r = new ExpressionNode();
                    r.Left = leftOperand;
                    r.Next = rightOperand;
                    r.TokenKind = opToken.Type;

                    // Types are checked as each node is built, so an error reports the first
                    // ill-typed operator in reduction order, which is not always reading order.
                    if (!ValidateBinaryOperands(opToken, leftOperand, rightOperand, ref ErrorCode))
                    {
                        return null;
                    }

                    // The node type comes from evaluateExpr only after validation; for example,
                    // date - date gives numeric and a comparison gives boolean.
                    r.ResultType = evaluateExpr(opToken, leftOperand, rightOperand);
                    operandStack.Push(r);
                }
            }

            // Pushing the operand after the reductions keeps operandStack exactly one longer than
            // operatorStack at the end of every pass.
            operandStack.Push(operand);
            operatorStack.Push(operatorToken);
        }

        // Example: in 1 + 2 * 3 the '*' binds tighter than '+', so the loop reduced nothing. The
        // stacks hold 1, 2, 3 and +, *, and emptying them top first builds 2 * 3 and then 1 + (2 *
        // 3).
        while (operatorStack.Count > 0)
        {
            Token opToken = operatorStack.Pop();
            ExpressionNode rightOperand = operandStack.Pop();
            ExpressionNode leftOperand = operandStack.Pop();

            ExpressionNode r = new ExpressionNode();
            r.Left = leftOperand;
            r.Next = rightOperand;
            r.TokenKind = opToken.Type;

            if (!ValidateBinaryOperands(opToken, leftOperand, rightOperand, ref ErrorCode))
            {
                return null;
            }

            r.ResultType = evaluateExpr(opToken, leftOperand, rightOperand);
            operandStack.Push(r);
        }

        // The one remaining operand is the whole expression; with no operators it is the first
        // operand itself.
        return operandStack.Pop();
    }

    /// <summary>
    /// Parses a single operand: a bracketed expression, a function call, a unary operation, a constant or a field
    /// </summary>
    public ExpressionNode ParseOperand(List<Token> tokenList, ref int index, ref int end, ref ErrorConstant ErrorCode)
    {
        // index points at the first token of the operand and moves past the operand on success,
        // while end stays the exclusive limit of the enclosing range. Every successful branch
        // returns a node with ResultType set, so callers can type-check it at once.
        ExpressionNode child1Expression = null;
        TokenType tokenType = tokenList[index].Type;
        // retVal1 and retVal2 receive the errors of the second and third arguments from the
        // multi-argument parsers.
        ErrorConstant retVal1, retVal2;

        switch (tokenType)
        {
            case TokenType.SEP_LPAREN:
                {
                    // A bracketed sub-expression ends at the first ')' that returns the depth to
                    // zero, searched from just after '(' up to end.
                    int closingParenIndex = MatchLeftSeperators(tokenList, index + 1, end, TokenType.SEP_RPAREN);

                    if (closingParenIndex == -1)
                    {
                        ErrorCode = ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;
                        return null;
                    }

                    // The bracket contents are parsed as a full expression, and the returned
                    // subtree stands in for the brackets; no node records that they were there.
                    child1Expression = BuildExpressionTree(tokenList, index + 1, closingParenIndex, ref ErrorCode);

                    if (ErrorCode != ErrorConstant.NO_ERROR)
                    {
                        return null;
                    }

                    index = closingParenIndex + 1;
                }

                break;

            case TokenType.SEP_RPAREN:
                // A ')' where an operand should start has no '(' in this range to match, as in "1
                // + )".
                ErrorCode = ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;
                return null;

            case TokenType.FUNCT_IF:					// IF "(" cond   , expr , expr ")"
                {
                    // Left, Right and Next hold IF's first, second and third arguments.
                    child1Expression = new ExpressionNode();
                    ParseThreeArguments(tokenList, ref index, ref end, ref child1Expression.Left, ref child1Expression.Right, ref child1Expression.Next, ref ErrorCode, out retVal1, out retVal2);

                    // The checks follow argument order: the first argument's parse error and type,
                    // then the second's, then the third's. The retVal1 test must come before Right
                    // is read, and retVal2 before Next, because a failed argument's slot is set to
                    // null.
                    if (ErrorCode != ErrorConstant.NO_ERROR)
                    {
                        return null;
                    }

                    // first child is the condition
                    if (child1Expression.Left.ResultType != ReturnType.TYPE_BOOLEAN)
                    {
                        ErrorCode = ErrorConstant.ERROR_CONDITION_EXPECTED;
                        return null;
                    }

                    if (retVal1 != ErrorConstant.NO_ERROR)
                    {
                        ErrorCode = retVal1;
                        return null;
                    }

                    // second child is any type
                    if (child1Expression.Right.ResultType != ReturnType.TYPE_DATE &&
                        child1Expression.Right.ResultType != ReturnType.TYPE_NUMERIC &&
                        child1Expression.Right.ResultType != ReturnType.TYPE_STRING)
                    {
                        // A condition is not allowed as the second argument, so IF never yields a
                        // boolean.
                        ErrorCode = ErrorConstant.ERROR_STRING_OR_NUMERIC_OR_DATE_EXPECTED;
                        return null;
                    }

                    if (retVal2 != ErrorConstant.NO_ERROR)
                    {
                        ErrorCode = retVal2;
                        return null;
                    }

                    // Both value arguments must share a type, and the error names the second
                    // argument's type: IF(c, 1, "x") gives ERROR_NUMERIC_EXPECTED.
                    if (child1Expression.Right.ResultType != child1Expression.Next.ResultType)
                    {
                        if (child1Expression.Right.ResultType == ReturnType.TYPE_DATE)
                            ErrorCode = ErrorConstant.ERROR_DATE_EXPECTED;
                        else if (child1Expression.Right.ResultType == ReturnType.TYPE_NUMERIC)
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        else if (child1Expression.Right.ResultType == ReturnType.TYPE_STRING)
                            ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;

                        return null;
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_IF;
                    // The result takes the common type of the last two arguments.
                    child1Expression.ResultType = child1Expression.Next.ResultType;
                }

                break;

            // These three functions share parsing and typing, and TokenKind records which one was
            // called.
            case TokenType.FUNCT_ROUND:
            case TokenType.FUNCT_CEILING:
            case TokenType.FUNCT_FLOOR:
                {
                    child1Expression = new ExpressionNode();

                    // Exactly one comma selects the two-argument form. No comma, or more than one,
                    // goes to ParseSingleArgument, which fails on any comma.
                    if (IsTwoArgumentCall(tokenList, index, end))						// ROUND "(" expr "," expr ")"
                    {
                        // The two-argument form stores its arguments in Left and Next and does not
                        // assign Right.
                        ParseTwoArguments(tokenList, ref index, ref end, ref child1Expression.Left, ref child1Expression.Next, ref ErrorCode, out retVal1);

                        if (ErrorCode != ErrorConstant.NO_ERROR)
                        {
                            return null;
                        }

                        if (child1Expression.Left.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }

                        if (retVal1 != ErrorConstant.NO_ERROR)
                        {
                            ErrorCode = retVal1;
                            return null;
                        }

                        if (child1Expression.Next.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }
                    else
                    // ROUND "(" expr ")"
                    {
                        ParseSingleArgument(tokenList, ref index, ref end, ref child1Expression.Left, ref ErrorCode);

                        if (ErrorCode != ErrorConstant.NO_ERROR)
                        {
                            return null;
                        }

                        if (child1Expression.Left.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }

                    child1Expression.TokenKind = tokenType;
                    // The result is numeric in both forms.
                    child1Expression.ResultType = ReturnType.TYPE_NUMERIC;
                }

                break;

            case TokenType.FUNCT_MID:						// MID "(" expr "," number ")" or MID "(" expr "," number "," number ")"
                {
                    child1Expression = new ExpressionNode();

                    // In both forms Next holds the final argument, and Right is assigned only in
                    // the three-argument form.
                    if (IsTwoArgumentCall(tokenList, index, end))
                    {
                        ParseTwoArguments(tokenList, ref index, ref end, ref child1Expression.Left, ref child1Expression.Next, ref ErrorCode, out retVal1);

                        if (ErrorCode != ErrorConstant.NO_ERROR)
                        {
                            return null;
                        }

                        if (child1Expression.Left.ResultType != ReturnType.TYPE_STRING)
                        {
                            ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (retVal1 != ErrorConstant.NO_ERROR)
                        {
                            ErrorCode = retVal1;
                            return null;
                        }

                        if (child1Expression.Next.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }
                    else
                    {
                        // Every call that is not exactly one comma lands here; with no comma this
                        // reports ERROR_COMMA_EXPECTED, and a third comma is rejected while the
                        // last argument is parsed.
                        ParseThreeArguments(tokenList, ref index, ref end, ref child1Expression.Left, ref child1Expression.Right, ref child1Expression.Next, ref ErrorCode, out retVal1, out retVal2);

                        if (ErrorCode != ErrorConstant.NO_ERROR)
                        {
                            return null;
                        }

                        if (child1Expression.Left.ResultType != ReturnType.TYPE_STRING)
                        {
                            ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (retVal1 != ErrorConstant.NO_ERROR)
                        {
                            ErrorCode = retVal1;
                            return null;
                        }

                        if (child1Expression.Right.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }

                        if (retVal2 != ErrorConstant.NO_ERROR)
                        {
                            ErrorCode = retVal2;
                            return null;
                        }

                        if (child1Expression.Next.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_MID;
                    // Both forms yield a string.
                    child1Expression.ResultType = ReturnType.TYPE_STRING;
                }

                break;

            case TokenType.FUNCT_SUBSTITUTE:					// SUBSTITUTE "(" expr "," expr "," expr ")"
                {
                    child1Expression = new ExpressionNode();
                    // All three arguments must be strings, and the checks follow the same argument
                    // order as in IF.
                    ParseThreeArguments(tokenList, ref index, ref end, ref child1Expression.Left, ref child1Expression.Right, ref child1Expression.Next, ref ErrorCode, out retVal1, out retVal2);

                    if (ErrorCode != ErrorConstant.NO_ERROR)
                    {
                        return null;
                    }

                    if (child1Expression.Left.ResultType != ReturnType.TYPE_STRING)
                    {
                        ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    if (retVal1 != ErrorConstant.NO_ERROR)
                    {
                        ErrorCode = retVal1;
                        return null;
                    }

                    if (child1Expression.Right.ResultType != ReturnType.TYPE_STRING)
                    {
                        ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    if (retVal2 != ErrorConstant.NO_ERROR)
                    {
                        ErrorCode = retVal2;
                        return null;
                    }

                    if (child1Expression.Next.ResultType != ReturnType.TYPE_STRING)
                    {
                        ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_SUBSTITUTE;
                    child1Expression.ResultType = ReturnType.TYPE_STRING;
                }

                break;

            case TokenType.FUNCT_LEN:						// LEN "(" expr ")"
                {
                    child1Expression = new ExpressionNode();
                    // LEN takes a string and is typed numeric.
                    ParseSingleArgument(tokenList, ref index, ref end, ref child1Expression.Left, ref ErrorCode);

                    if (ErrorCode != ErrorConstant.NO_ERROR)
                    {
                        return null;
                    }

                    if (child1Expression.Left.ResultType != ReturnType.TYPE_STRING)
                    {
                        ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_LEN;
                    child1Expression.ResultType = ReturnType.TYPE_NUMERIC;
                }

                break;

            case TokenType.FUNCT_SEARCH:					// SEARCH "(" expr "," expr ["," number] ")"
                {
                    child1Expression = new ExpressionNode();

                    // As with MID, the two-argument form uses Left and Next, and the
                    // three-argument form adds Right; in that form the final argument must be
                    // numeric.
                    if (IsTwoArgumentCall(tokenList, index, end))
                    {
                        child1Expression = new ExpressionNode();
                        ParseTwoArguments(tokenList, ref index, ref end, ref child1Expression.Left, ref child1Expression.Next, ref ErrorCode, out retVal1);

                        if (ErrorCode != ErrorConstant.NO_ERROR)
                        {
                            return null;
                        }

                        if (child1Expression.Left.ResultType != ReturnType.TYPE_STRING)
                        {
                            ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (retVal1 != ErrorConstant.NO_ERROR)
                        {
                            ErrorCode = retVal1;
                            return null;
                        }

                        if (child1Expression.Next.ResultType != ReturnType.TYPE_STRING)
                        {
                            ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }
                    }
                    else
                    {
                        ParseThreeArguments(tokenList, ref index, ref end, ref child1Expression.Left, ref child1Expression.Right, ref child1Expression.Next, ref ErrorCode, out retVal1, out retVal2);

                        if (ErrorCode != ErrorConstant.NO_ERROR)
                        {
                            return null;
                        }

                        if (child1Expression.Left.ResultType != ReturnType.TYPE_STRING)
                        {
                            ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (retVal1 != ErrorConstant.NO_ERROR)
                        {
                            ErrorCode = retVal1;
                            return null;
                        }

                        if (child1Expression.Right.ResultType != ReturnType.TYPE_STRING)
                        {
                            ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (retVal2 != ErrorConstant.NO_ERROR)
                        {
                            ErrorCode = retVal2;
                            return null;
                        }

                        if (child1Expression.Next.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_SEARCH;
                    child1Expression.ResultType = ReturnType.TYPE_NUMERIC;
                }

                break;

            case TokenType.FUNCT_TEXT:						// TEXT "(" expr "," expr ")" or TEXT "(" expr ")"
                {
                    child1Expression = new ExpressionNode();

                    // TEXT takes one or two numeric arguments and is typed string in both forms.
                    if (IsTwoArgumentCall(tokenList, index, end))
                    {
                        ParseTwoArguments(tokenList, ref index, ref end, ref child1Expression.Left, ref child1Expression.Next, ref ErrorCode, out retVal1);

                        if (ErrorCode != ErrorConstant.NO_ERROR)
                        {
                            return null;
                        }

                        if (child1Expression.Left.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }

                        if (retVal1 != ErrorConstant.NO_ERROR)
                        {
                            ErrorCode = retVal1;
                            return null;
                        }

                        if (child1Expression.Next.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }
                    else
                    {
                        ParseSingleArgument(tokenList, ref index, ref end, ref child1Expression.Left, ref ErrorCode);

                        if (ErrorCode != ErrorConstant.NO_ERROR)
                        {
                            return null;
                        }

                        if (child1Expression.Left.ResultType != ReturnType.TYPE_NUMERIC)
                        {
                            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_TEXT;
                    child1Expression.ResultType = ReturnType.TYPE_STRING;
                }

                break;

            case TokenType.FUNCT_VALUE:						// VALUE "(" expr ")"
                {
                    child1Expression = new ExpressionNode();
                    // VALUE requires a string argument and is typed numeric.
                    ParseSingleArgument(tokenList, ref index, ref end, ref child1Expression.Left, ref ErrorCode);

                    if (ErrorCode != ErrorConstant.NO_ERROR)
                    {
                        return null;
                    }

                    if (child1Expression.Left.ResultType != ReturnType.TYPE_STRING)
                    {
                        ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_VALUE;
                    child1Expression.ResultType = ReturnType.TYPE_NUMERIC;
                }

                break;

            case TokenType.FUNCT_UPPERCASE:					// UPPER "(" expr ")"
                {
                    child1Expression = new ExpressionNode();
                    // UPPER requires a string and yields a string.
                    ParseSingleArgument(tokenList, ref index, ref end, ref child1Expression.Left, ref ErrorCode);

                    if (ErrorCode != ErrorConstant.NO_ERROR)
                    {
                        return null;
                    }

                    if (child1Expression.Left.ResultType != ReturnType.TYPE_STRING)
                    {
                        ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_UPPERCASE;
                    child1Expression.ResultType = ReturnType.TYPE_STRING;
                }

                break;

            case TokenType.FUNCT_LOWERCASE:					// LOWER "(" expr ")"
                {
                    child1Expression = new ExpressionNode();
                    // LOWER requires a string and yields a string.
                    ParseSingleArgument(tokenList, ref index, ref end, ref child1Expression.Left, ref ErrorCode);

                    if (ErrorCode != ErrorConstant.NO_ERROR)
                    {
                        return null;
                    }

                    if (child1Expression.Left.ResultType != ReturnType.TYPE_STRING)
                    {
                        ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_LOWERCASE;
                    child1Expression.ResultType = ReturnType.TYPE_STRING;
                }

                break;

            case TokenType.FUNCT_DATE:						// DATE "(" expr "," expr "," expr ")"
                {
                    child1Expression = new ExpressionNode();
                    // Apart from IF with date branches, DATE is the only function here whose
                    // result type is a date; it needs three numeric arguments.
                    ParseThreeArguments(tokenList, ref index, ref end, ref child1Expression.Left, ref child1Expression.Right, ref child1Expression.Next, ref ErrorCode, out retVal1, out retVal2);

                    if (ErrorCode != ErrorConstant.NO_ERROR)
                    {
                        return null;
                    }

                    if (child1Expression.Left.ResultType != ReturnType.TYPE_NUMERIC)
                    {
                        ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        return null;
                    }

                    if (retVal1 != ErrorConstant.NO_ERROR)
                    {
                        ErrorCode = retVal1;
                        return null;
                    }

                    if (child1Expression.Right.ResultType != ReturnType.TYPE_NUMERIC)
                    {
                        ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        return null;
                    }

                    if (retVal2 != ErrorConstant.NO_ERROR)
                    {
                        ErrorCode = retVal2;
                        return null;
                    }

                    if (child1Expression.Next.ResultType != ReturnType.TYPE_NUMERIC)
                    {
                        ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        return null;
                    }

                    child1Expression.TokenKind = TokenType.FUNCT_DATE;
                    child1Expression.ResultType = ReturnType.TYPE_DATE;
                }

                break;

            case TokenType.FUNCT_DAY:					// DAY "(" expr ")"
            case TokenType.FUNCT_MONTH:					// MONTH "(" expr ")"
            case TokenType.FUNCT_YEAR:					// YEAR "(" expr ")"
            case TokenType.FUNCT_DAYOFWEEK:				// DAYOFWEEK "(" expr ")"
                // This branch has no braces. The four date-part functions share one path, and
                // TokenKind records which one was called.
                child1Expression = new ExpressionNode();
                ParseSingleArgument(tokenList, ref index, ref end, ref child1Expression.Left, ref ErrorCode);

                if (ErrorCode != ErrorConstant.NO_ERROR)
                {
                    return null;
                }

                // Only a date argument is accepted, and the result is typed numeric.
                if (child1Expression.Left.ResultType != ReturnType.TYPE_DATE)
                {
                    ErrorCode = ErrorConstant.ERROR_DATE_EXPECTED;
                    return null;
                }

                child1Expression.TokenKind = tokenType;
                child1Expression.ResultType = ReturnType.TYPE_NUMERIC;
                break;

            case TokenType.OP_NOT:						// unary_condition = "NOT" condition
                {
                    // NOT needs at least one token after it; at the last position of the range
                    // there is nothing to negate.
                    if (index >= end - 1)
                    {
                        ErrorCode = ErrorConstant.ERROR_CONDITION_EXPECTED;
                        return null;
                    }

                    child1Expression = new ExpressionNode();
                    child1Expression.TokenKind = tokenType;
                    child1Expression.ResultType = ReturnType.TYPE_BOOLEAN;

                    // Only the next operand is negated, not the rest of the expression, so NOT
                    // binds tighter than every binary operator: NOT a AND b parses as (NOT a) AND
                    // b. NOT NOT x works through this recursion.
                    index = index + 1;

                    child1Expression.Left = ParseOperand(tokenList, ref index, ref end, ref ErrorCode);

                    // A null operand means the nested parse failed, and null is passed straight
                    // up.
                    if (child1Expression.Left == null)
                    {
                        return null;
                    }

                    if (child1Expression.Left.ResultType != ReturnType.TYPE_BOOLEAN)
                    {
                        ErrorCode = ErrorConstant.ERROR_CONDITION_EXPECTED;
                        return null;
                    }
                }

                break;

            case TokenType.OP_SUBTRACT:
                {
                    // A '-' in operand position is unary minus, as in -x or 2 * -x; its operand
                    // must be numeric, so negating a date is rejected.
                    if (index >= end - 1)
                    {
                        ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        return null;
                    }

                    child1Expression = new ExpressionNode();
                    // Unary minus uses TokenKind OP_SUBTRACT with only Left set, while a binary
                    // subtraction node also has Next.
                    child1Expression.TokenKind = tokenType;
                    child1Expression.ResultType = ReturnType.TYPE_NUMERIC;

                    index = index + 1;

                    child1Expression.Left = ParseOperand(tokenList, ref index, ref end, ref ErrorCode);

                    if (child1Expression.Left == null)
                    {
                        return null;
                    }

                    if (child1Expression.Left.ResultType != ReturnType.TYPE_NUMERIC)
                    {
                        ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        return null;
                    }
                }

                break;

            case TokenType.CONST_NUM:
            case TokenType.FIELD_NUM:
                // Constants and fields become leaf nodes that keep their token. TokenKind is not
                // set on them, and their type comes from the token kind alone.
                child1Expression = new ExpressionNode();
                child1Expression.ResultType = ReturnType.TYPE_NUMERIC;
                child1Expression.Token = tokenList[index];
                index++;
                break;

            case TokenType.CONST_STR:
            case TokenType.FIELD_STR:
                child1Expression = new ExpressionNode();
                child1Expression.ResultType = ReturnType.TYPE_STRING;
                child1Expression.Token = tokenList[index];
                index++;
                break;

            // Date leaves come only from fields, since this switch has no date constant case;
            // other dates come from DATE, IF or date arithmetic.
            case TokenType.FIELD_DATE:
                {
                    child1Expression = new ExpressionNode();
                    child1Expression.ResultType = ReturnType.TYPE_DATE;

                    child1Expression.Token = tokenList[index];
                    index++;
                }
                break;

            default:
                // Any other token kind cannot start an operand, for example '*', ',' or a field
                // token still of kind FIELD_UNKNOWN.
                ErrorCode = ErrorConstant.ERROR_FUNCTION_OR_VALUE_OR_UNARY_OPERATOR_EXPECTED;
                return null;
        }

        return child1Expression;
    }

    /// <summary>
    /// Checks that the operands of a binary operator have data types the operator accepts
    /// </summary>
    public bool ValidateBinaryOperands(Token opToken, ExpressionNode oLeftOp, ExpressionNode oRightOp, ref ErrorConstant ErrorCode)
    {
        // Null inputs return false without changing ErrorCode.
        if (opToken == null || oLeftOp == null || oRightOp == null)
            return false;

        if (!isOperatorExpression(opToken.Type))
        {
            ErrorCode = ErrorConstant.ERROR_OPERATOR_EXPECTED;
            return false;
        }

        // The first stage checks only the left operand against what each operator class accepts;
        // the equality stage below then covers the right operand.
        if (isCompareOperator(opToken.Type))
        {
            // Comparisons accept dates, strings and numbers but not conditions, so comparing two
            // conditions is rejected.
            if (oLeftOp.ResultType != ReturnType.TYPE_DATE && oLeftOp.ResultType != ReturnType.TYPE_STRING && oLeftOp.ResultType != ReturnType.TYPE_NUMERIC)
            {
                ErrorCode = ErrorConstant.ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC_DATE;
                return false;
            }
        }
        else if (isLogicalOperator(opToken.Type))
        {
            // AND and OR need a condition on the left, and the equality stage then forces the
            // right side to be one too.
            if (oLeftOp.ResultType != ReturnType.TYPE_BOOLEAN)
            {
                ErrorCode = ErrorConstant.ERROR_LEFT_OPERAND_NOT_CONDITION;
                return false;
            }
        }
        else if (opToken.Type == TokenType.OP_ADD)
        {
            // '+' also accepts strings, so "a" + "b" passes and evaluateExpr types it as a string.
            if (oLeftOp.ResultType != ReturnType.TYPE_STRING && oLeftOp.ResultType != ReturnType.TYPE_NUMERIC && oLeftOp.ResultType != ReturnType.TYPE_DATE)
            {
                ErrorCode = ErrorConstant.ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC_DATE;
                return false;
            }
        }
        else if (opToken.Type == TokenType.OP_SUBTRACT)
        {
            // '-' accepts only numbers and dates, so string - string fails here.
            if (oLeftOp.ResultType != ReturnType.TYPE_DATE && oLeftOp.ResultType != ReturnType.TYPE_NUMERIC)
            {
                ErrorCode = ErrorConstant.ERROR_LEFT_OPERAND_NOT_DATE_NUMERIC;
                return false;
            }
        }
        else if (isArithmeticOperator(opToken.Type) && oLeftOp.ResultType != ReturnType.TYPE_NUMERIC)
        {
            // Only '*' and '/' reach this branch, and both need numbers.
            ErrorCode = ErrorConstant.ERROR_LEFT_OPERAND_NOT_NUMERIC;
            return false;
        }

        // In the second stage both sides must have the same type, apart from the date-shift cases.
        if (oLeftOp.ResultType != oRightOp.ResultType)
        {
            // date + number, date - number and number + date are allowed, as in d - 7 or 30 + d
            // for a date d. number - date is not, and falls through to the general error.
            if (opToken.Type == TokenType.OP_ADD || opToken.Type == TokenType.OP_SUBTRACT)
            {
                // SPECIAL CASE: ALLOW DATE SHIFTING (BACKWARD AND FORWARD)
                if (oLeftOp.ResultType == ReturnType.TYPE_DATE && oRightOp.ResultType == ReturnType.TYPE_NUMERIC)
                    return true;

                if (opToken.Type == TokenType.OP_ADD && oLeftOp.ResultType == ReturnType.TYPE_NUMERIC && oRightOp.ResultType == ReturnType.TYPE_DATE)
                    return true;

                // Any other mismatch with a date on the left, such as date + string, reports that
                // a number was expected.
                if (oLeftOp.ResultType == ReturnType.TYPE_DATE)
                {
                    ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
                    return false;
                }
            }

            // Otherwise the error names the left operand's type, which the right side was required
            // to match.
            if (oLeftOp.ResultType == ReturnType.TYPE_DATE)
                ErrorCode = ErrorConstant.ERROR_DATE_EXPECTED;
            else if (oLeftOp.ResultType == ReturnType.TYPE_NUMERIC)
                ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
            else if (oLeftOp.ResultType == ReturnType.TYPE_STRING)
                ErrorCode = ErrorConstant.ERROR_STRING_EXPECTED;

            return false;
        }

        // Two dates may be subtracted, which evaluateExpr types as numeric, but not added.
        if (opToken.Type == TokenType.OP_ADD && oLeftOp.ResultType == ReturnType.TYPE_DATE)
        {
            ErrorCode = ErrorConstant.ERROR_NUMERIC_EXPECTED;
            return false;
        }

        return true;
    }

    #endregion

    /// <summary>
    /// Finds the index of the separator on the same bracket level, or -1
    /// </summary>
    private int MatchLeftSeperators(List<Token> tokenList, int index, int end, TokenType separator)
    {
        // Each position from index to end - 1 is scanned at most once while bracket depth is
        // tracked, and a separator counts only at depth 0.
        int nRemaining = end - index;
        int nDepth = 0;

        while (0 < nRemaining--)
        {
            // The separator test runs before the depth update. When searching for SEP_RPAREN, the
            // ')' that closes depth 0 is therefore returned, not treated as unbalanced.
            if (tokenList[index].Type == separator && nDepth == 0)
                return index;

            // A '(' opens a nested level; its commas and ')' are skipped until its own ')' brings
            // the depth back to 0.
            if (tokenList[index].Type == TokenType.SEP_LPAREN)
            {
                nDepth++;
            }
            else if (tokenList[index].Type == TokenType.SEP_RPAREN)
            {
                // A ')' at depth 0 while searching for another separator means the enclosing
                // bracket closed first: searching a ) , b for a comma from a stops at ')' and
                // gives -1.
                if (nDepth > 0)
                    nDepth--;
                else
                    return -1;
            }

            index++;
        }

        // Reaching end without a match also gives -1, as does an empty range where index equals
        // end.
        return -1;
    }

    /// <summary>
    /// These are the binary operators BuildExpressionTree accepts between operands. NOT is not
    /// among them, so it can appear only in operand position, as a unary operator.
    /// </summary>
    private bool isOperatorExpression(TokenType tokenType)
    {
        switch (tokenType)
        {
            case TokenType.OP_ADD:
            case TokenType.OP_AND:
            case TokenType.OP_DIVIDE:
            case TokenType.OP_EQUAL:
            case TokenType.OP_GREATEREQUAL:
            case TokenType.OP_GREATERTHAN:
            case TokenType.OP_LESSEQUAL:
            case TokenType.OP_LESSTHAN:
            case TokenType.OP_MULTIPLY:
            case TokenType.OP_NOTEQUAL:
            case TokenType.OP_OR:
            case TokenType.OP_SUBTRACT:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// In ValidateBinaryOperands this test is reached only for '*' and '/', because '+' and '-' are
    /// handled by earlier branches.
    /// </summary>
    private bool isArithmeticOperator(TokenType tokenType)
    {
        switch (tokenType)
        {
            case TokenType.OP_ADD:
            case TokenType.OP_SUBTRACT:
            case TokenType.OP_MULTIPLY:
            case TokenType.OP_DIVIDE:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// The six comparison operators share precedence 300, and evaluateExpr types them all as
    /// boolean.
    /// </summary>
    private bool isCompareOperator(TokenType tokenType)
    {
        switch (tokenType)
        {
            case TokenType.OP_GREATERTHAN:
            case TokenType.OP_LESSTHAN:
            case TokenType.OP_LESSEQUAL:
            case TokenType.OP_GREATEREQUAL:
            case TokenType.OP_EQUAL:
            case TokenType.OP_NOTEQUAL:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Of these, only AND and OR can reach this test in ValidateBinaryOperands, because NOT is
    /// never accepted as a binary operator.
    /// </summary>
    private bool isLogicalOperator(TokenType tokenType)
    {
        switch (tokenType)
        {
            case TokenType.OP_AND:
            case TokenType.OP_OR:
            case TokenType.OP_NOT:
                return true;

            default:
                return false;
        }
    }

    private bool isUnaryOperator(TokenType tokenType)
    {
        return tokenType == TokenType.OP_NOT;
    }

    /// <summary>
    /// Higher numbers bind tighter: OR 100, AND 200, comparisons 300, '+' and '-' 400, '*' and '/'
    /// 500, and any other kind 0.
    /// </summary>
    private int getOperatorPrecedence(TokenType tokenType)
    {
        int nPrecedence = 0;

        switch (tokenType)
        {
            case TokenType.OP_OR:
                nPrecedence = 100;
                break;

            case TokenType.OP_AND:
                nPrecedence = 200;
                break;

            case TokenType.OP_GREATERTHAN:
            case TokenType.OP_LESSEQUAL:
            case TokenType.OP_LESSTHAN:
            case TokenType.OP_GREATEREQUAL:
            case TokenType.OP_NOTEQUAL:
            case TokenType.OP_EQUAL:
                nPrecedence = 300;
                break;

            case TokenType.OP_ADD:
            case TokenType.OP_SUBTRACT:
                nPrecedence = 400;
                break;

            case TokenType.OP_MULTIPLY:
            case TokenType.OP_DIVIDE:
                nPrecedence = 500;
                break;

            default:
                break;
        }

        return nPrecedence;
    }

    /// <summary>
    /// True when tokenType1 binds more tightly than tokenType2, as for (OP_MULTIPLY, OP_ADD) since
    /// 500 &gt; 400. BuildExpressionTree uses it to skip reduction when the new operator binds
    /// tighter than the stacked one.
    /// </summary>
    private bool isLowerPrecedence(TokenType tokenType1, TokenType tokenType2)
    {
        return getOperatorPrecedence(tokenType1) > getOperatorPrecedence(tokenType2);
    }

    /// <summary>
    /// True when tokenType1 binds at least as tightly as tokenType2; the &gt;= makes equal levels,
    /// such as '+' after '-', reduce from the left.
    /// </summary>
    private bool isHigherEqualPrecedence(TokenType tokenType1, TokenType tokenType2)
    {
        return getOperatorPrecedence(tokenType1) >= getOperatorPrecedence(tokenType2);
    }

    /// <summary>
    /// Determines the data type that a binary operation yields from its operands
    /// </summary>
    private ReturnType evaluateExpr(Token opToken, ExpressionNode oLeftOp, ExpressionNode oRightOp)
    {
        // Called only after ValidateBinaryOperands has accepted the pair. date - date yields a
        // number of type numeric.
        if (opToken.Type == TokenType.OP_SUBTRACT && oLeftOp.ResultType == ReturnType.TYPE_DATE && oRightOp.ResultType == ReturnType.TYPE_DATE)
            return ReturnType.TYPE_NUMERIC;

        // SPECIAL CASE: ALLOW DATE SHIFTING (BACKWARD AND FORWARD)
        if (opToken.Type == TokenType.OP_SUBTRACT && oLeftOp.ResultType == ReturnType.TYPE_DATE && oRightOp.ResultType == ReturnType.TYPE_NUMERIC)
            return ReturnType.TYPE_DATE;

        // date + number and number + date both give a date, whichever side the date is on.
        if (opToken.Type == TokenType.OP_ADD && oLeftOp.ResultType == ReturnType.TYPE_DATE && oRightOp.ResultType == ReturnType.TYPE_NUMERIC)
            return ReturnType.TYPE_DATE;

        if (opToken.Type == TokenType.OP_ADD && oLeftOp.ResultType == ReturnType.TYPE_NUMERIC && oRightOp.ResultType == ReturnType.TYPE_DATE)
            return ReturnType.TYPE_DATE;

        // Comparisons give a condition whatever the operand types.
        if (isCompareOperator(opToken.Type))
            return ReturnType.TYPE_BOOLEAN;

        // In every remaining case both sides share one type, which the node keeps: number op
        // number is numeric, string + string is string, and AND or OR give a condition.
        return oLeftOp.ResultType;
    }
}
