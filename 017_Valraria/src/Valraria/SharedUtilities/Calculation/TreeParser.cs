/*
 * Translates formulas between a form that names fields inside square brackets and a form that puts
 * numeric field strings there, and parses a formula into a typed ExpressionTree. The constructor
 * sets up FieldConversion for a login and keeps the database id that each later field lookup
 * takes. parse runs the Tokenizer, resolves field tokens and checks access, then hands the token
 * list to buildTree. buildTree reads operands through buildValue and joins them by precedence with
 * two stacks. buildValue recurses into buildTree for parenthesised groups and, through the
 * buildFunction helpers, for function arguments; operator and function nodes are type-checked as
 * they are built, and parse failures return null instead of a tree.
 */
using System;
using System.Collections.Generic;

namespace Valraria.SharedUtilities.Calculation
{
    /// <summary>
    /// Holds one piece of state, the database id. Otherwise it works only on the strings and token
    /// lists passed to its methods.
    /// </summary>
    class TreeParser
    {

        /// <summary>
        /// Set once by the constructor and passed to every FieldConversion lookup in this class, so
        /// name and number translation is scoped to that database.
        /// </summary>
        private string uniqueDatabaseID = "";

        public TreeParser(string loginString, BridaTix.MaHost MaHost)
        {
            // Both FieldConversion calls use the same login and host. The id they yield is what
            // both conversion methods and parse pass to each lookup.
            Valraria.SharedUtilities.Calculation.FieldConversion.InitFieldNameHash(loginString, MaHost);
            uniqueDatabaseID = Valraria.SharedUtilities.Calculation.FieldConversion.getUniqueDatabaseId(loginString, MaHost);
        }


        //converts a formula to numeric
        public bool readableToReadableNumeric(string readableFormula, ref string readableNumeric, TableID tableID)
        {
            // Scans left to right for bracketed fields. Text up to and including each '[' is
            // copied as is, the bracket contents are replaced by their numeric form, and ']' is
            // appended. Example: if the field Price converts to "12", then "[Price]*2" becomes
            // "[12]*2".
            readableNumeric = "";
            int lastParsedIndex = 0;
            bool getMore = false;
            do
            {
                getMore = false;
                // The search starts at lastParsedIndex so converted text is never rescanned; when
                // no further '[' is found, the loop ends.
                int lastLeftSq = readableFormula.IndexOf('[', lastParsedIndex);
                if (lastLeftSq >= 0)
                {
                    // A '[' with no later ']' also ends the loop, and that unmatched tail is
                    // copied verbatim below. The name runs to the first ']', so "[a[b]" yields the
                    // name "a[b".
                    int firstRightSq = readableFormula.IndexOf(']', lastLeftSq);
                    if (firstRightSq >= 0)
                    {
                        getMore = true;
                        // The length lastLeftSq - lastParsedIndex + 1 includes the '[' itself, so
                        // the brackets survive in the output.
                        readableNumeric += readableFormula.Substring(lastParsedIndex, lastLeftSq - lastParsedIndex + 1);
                        string tempReadableField = readableFormula.Substring(lastLeftSq + 1, firstRightSq - lastLeftSq - 1);
                        string numericValue = "";
                        // An unknown name aborts the whole conversion with false; readableNumeric
                        // then holds only the part built so far.
                        if (!FieldConversion.FieldNameToNumericString(tempReadableField, tableID, uniqueDatabaseID, ref numericValue))
                        {
                            return false;
                        }
                        readableNumeric += numericValue;
                        readableNumeric += "]";
                        // Resuming just after ']' means the next search cannot find a bracket
                        // inside the field just converted.
                        lastParsedIndex = firstRightSq + 1;
                    }
                }
            } while (getMore);

            // Copies whatever follows the last converted field, or the whole formula when it held
            // no complete bracket pair.
            readableNumeric += readableFormula.Substring(lastParsedIndex);

            return true;
        }



        //converts a formula from numeric to readable form
        public bool readableNumericToReadable(ref string readableFormula, string readableNumeric, TableID tableID)
        {
            // Uses the same bracket scan as readableToReadableNumeric, but each bracketed number
            // is looked up as a field name.
            readableFormula = "";
            int lastParsedIndex = 0;
            bool getMore = false;
            do
            {
                getMore = false;
                int lastLeftSq = readableNumeric.IndexOf('[', lastParsedIndex);
                if (lastLeftSq >= 0)
                {
                    int firstRightSq = readableNumeric.IndexOf(']', lastLeftSq);
                    if (firstRightSq >= 0)
                    {
                        getMore = true;
                        readableFormula += readableNumeric.Substring(lastParsedIndex, lastLeftSq - lastParsedIndex + 1);
                        string tempReadableField = readableNumeric.Substring(lastLeftSq + 1, firstRightSq - lastLeftSq - 1);
                        string readableField = "";
                        if (!FieldConversion.FieldNumericToName(ref readableField, tableID, tempReadableField, uniqueDatabaseID))
                        {
                            // Unlike the forward direction, a failed lookup does not stop the
                            // conversion. The placeholder text is inserted and scanning goes on,
                            // so this method has no false return.
                            readableField = "(deleted field)";
                        }
                        readableFormula += readableField;
                        readableFormula += "]";
                        lastParsedIndex = firstRightSq + 1;
                    }
                }
            } while (getMore);

            readableFormula += readableNumeric.Substring(lastParsedIndex);

            return true;
        }


        

        //Parses a formula into an expression tree; the user must have full access to every field the formula uses.
        public ExpressionTree parse(string readableFormula, TableID tableID, ref UdfCalculation.ErrorConstant error, string loginString, BridaTix.MaHost MaHost, string sUserId)
        {
            // Starts as null so that each early return reports failure by returning no tree.
            ExpressionTree treeRoot = null;
            // error is reset here, so a value passed in by the caller does not carry into the
            // result.
            error = UdfCalculation.ErrorConstant.NO_ERROR;

            // Tokenizes first; a tokenizer error returns null with the tokenizer's error left in
            // place.
            Tokenizer tokenizer = new Tokenizer();

            List<Token> tokens = tokenizer.tokenize(readableFormula, ref error);
            if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                return treeRoot;

            // FIELD_UNKNOWN tokens are resolved in token order. The first unknown name or missing
            // full access stops the parse before any tree is built.
            foreach (Token t in tokens)
            {
                if (t.m_tokenType == TokenType.FIELD_UNKNOWN)
                {
                    string fieldName = t.m_strValue;
                    Field f = FieldConversion.FieldNameToField(fieldName, tableID, uniqueDatabaseID);

                    if (f == null)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_FIELD_NOT_RECOGNIZED;
                        return null;
                    }

                    // Access is checked for each field token separately, so a field named twice in
                    // the formula is looked up and checked twice.
                    if (f.HasFullAccess(loginString, MaHost, sUserId) == false)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_NEED_FULL_ACCESS_TO_FIELD;
                        return null;
                    }

                    // The token is rewritten in place: its type becomes the field's return type.
                    // buildValue later sees a field token of a concrete type instead of
                    // FIELD_UNKNOWN, which it would reject as not a value.
                    t.m_tokenType = f.fieldReturnType;
                    // The token gets a new Field constructed from the looked-up one, rather than
                    // the lookup result itself.
                    t.m_field = new Field(f);
                }
            }

            // The whole list, from 0 to tokens.Count, is one expression. buildTree treats
            // lastIndex as exclusive throughout.
            treeRoot = buildTree(tokens, 0, tokens.Count, ref error);

            return treeRoot;
        }

     
        //This function will read 3 values divided by 2 commas.  
        //The function assumes that at tokens[index] is a token that maybe a function (uses 3 args), followed by '('.  On success index is moved past the closing parenthesis.  The Expression Trees receive the argument subtrees, while error1, 2, 3 report an error found in the corresponding argument.
        public void buildFunction3(List<Token> tokens, ref int index, ref int lastIndex, ref ExpressionTree exLeft, ref ExpressionTree exMid, ref ExpressionTree exRight, ref UdfCalculation.ErrorConstant error1, out UdfCalculation.ErrorConstant error2, out UdfCalculation.ErrorConstant error3)
        {
          // All three codes start clear, so a caller may read each one after a successful return.
          // A structural problem (missing '(' or ')' or a missing comma) is reported through
          // error1 only.
          error1 = UdfCalculation.ErrorConstant.NO_ERROR;
          error2 = UdfCalculation.ErrorConstant.NO_ERROR;
          error3 = UdfCalculation.ErrorConstant.NO_ERROR;

          // Expects a '(' right next to the function name
          if (lastIndex - index > 1 && tokens[index+1].m_tokenType == TokenType.SEP_LPAREN)
          {
              // index now points at the '('. rightIndex is the first ')' at the same nesting
              // depth, so parentheses inside the arguments are skipped.
              index = index + 1;
              int rightIndex = nextIndexOf(tokens, index+1, lastIndex, TokenType.SEP_RPAREN);
              if (rightIndex == -1)
              {
                  error1 = UdfCalculation.ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;
                  return;
              }

              // finds the first comma
              int c1 = nextIndexOf(tokens, index+1, rightIndex, TokenType.SEP_COMMA);
              // Only commas at depth 0 count, so IF(a, MID(s, 1, 2), c) splits at its two outer
              // commas and not at those inside MID.
              if (c1 == -1)
              {
                  error1 = UdfCalculation.ErrorConstant.ERROR_COMMA_EXPECTED;
                  return;
              }
              // Now, finds the second comma
              int c2 = nextIndexOf(tokens, c1 + 1, rightIndex, TokenType.SEP_COMMA);
              if (c2 == -1)
              {
                  error1 = UdfCalculation.ErrorConstant.ERROR_COMMA_EXPECTED;
                  return;
              }

              // Arguments are built in order and the first failure stops the rest. After an error
              // in the second argument, exRight is never built and error3 stays NO_ERROR, which is
              // why buildValue checks each code before reading the next subtree.
              exLeft = buildTree(tokens, index+1, c1,ref error1);
              if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                return;

              exMid = buildTree(tokens, c1 + 1, c2, ref error2);
              if (error2 != UdfCalculation.ErrorConstant.NO_ERROR)
                  return;

              // A third depth-0 comma is not detected here. It stays inside the last argument,
              // where buildTree stops at it with ERROR_OPERATOR_EXPECTED.
              exRight = buildTree(tokens, c2 + 1, rightIndex, ref error3);
              if (error3 != UdfCalculation.ErrorConstant.NO_ERROR)
                  return;

              // index moves past ')' only on full success. On any failure it is left on the '('
              // and buildValue returns null.
              index = rightIndex + 1;
              return;
          }
          else
          {
              // Also reached when the function name is the last token of the range. The lastIndex
              // - index > 1 test runs first, so tokens[index + 1] is never read beyond the range.
              error1 = UdfCalculation.ErrorConstant.ERROR_LPAREN_EXPECTED;
              return;
          }
       }


        //This function will read 2 values divided by 1 comma.  
        //The function assumes that at tokens[index] is a token that maybe a function (uses 2 args), followed by '('.  On success index is moved past the closing parenthesis.  The Expression Trees receive the argument subtrees, while error1, 2 report an error found in the corresponding argument.
        public void buildFunction2(List<Token> tokens, ref int index, ref int lastIndex, ref ExpressionTree exLeft, ref ExpressionTree exRight, ref UdfCalculation.ErrorConstant error1, out UdfCalculation.ErrorConstant error2)
        {
          // Follows the same contract as buildFunction3 with two arguments: structural and
          // first-argument errors go to error1, and the second argument's error goes to error2.
          // lastIndex is only read.
          error1 = UdfCalculation.ErrorConstant.NO_ERROR;
          error2 = UdfCalculation.ErrorConstant.NO_ERROR;

          // Expects '(' right next to the function name
          if (lastIndex - index > 1 && tokens[index + 1].m_tokenType == TokenType.SEP_LPAREN)
          {
              // Increment index
              index = index + 1;

              int rightIndex = nextIndexOf(tokens, index + 1, lastIndex, TokenType.SEP_RPAREN);
              if (rightIndex == -1)
              {
                  error1 = UdfCalculation.ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;
                  return;
              }

              // buildValue only calls this after checkFunction2 has confirmed exactly one depth-0
              // comma inside the parentheses.
              int c1 = nextIndexOf(tokens, index + 1, rightIndex, TokenType.SEP_COMMA);
              if (c1 == -1)
              {
                  error1 = UdfCalculation.ErrorConstant.ERROR_COMMA_EXPECTED;
                  return;
              }

              exLeft = buildTree(tokens, index + 1, c1, ref error1);
              if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                  return;

              exRight = buildTree(tokens, c1+ 1, rightIndex, ref error2);
              if (error2 != UdfCalculation.ErrorConstant.NO_ERROR)
                  return;
              // As in buildFunction3, index advances only when both arguments built without error.
              index = rightIndex + 1;
              return;
          }
          else
          {
              error1 = UdfCalculation.ErrorConstant.ERROR_LPAREN_EXPECTED;
              return;
          }
        }


        //This function will read an expression enclosed in parenthesis
        //The function assumes that at tokens[index] is a function token followed by the LPAREN.  On success index is moved past the closing parenthesis.  The Expression Tree receives the argument subtree, while error1 reports an error found in it.
        public void buildFunction1(List<Token> tokens, ref int index, ref int lastIndex, ref ExpressionTree exLeft, ref UdfCalculation.ErrorConstant error1)
        {
          // The whole span between the parentheses is one expression, so a comma there is not a
          // separator and buildTree rejects it.
          error1 = UdfCalculation.ErrorConstant.NO_ERROR;
          // Expects '(' right next to the function name
          if (lastIndex - index > 1 && tokens[index + 1].m_tokenType == TokenType.SEP_LPAREN)
          {
              // Increment index
              index = index + 1;

              int rightIndex = nextIndexOf(tokens, index + 1, lastIndex, TokenType.SEP_RPAREN);
              if (rightIndex == -1)
              {
                  error1 = UdfCalculation.ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;
                  return;
              }

              // An empty call such as LEN() gives buildTree an empty range and fails with
              // ERROR_EMPTY_EXPRESSION.
              exLeft = buildTree(tokens, index + 1, rightIndex, ref error1);
              if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                  return ;
              index = rightIndex + 1;
              return;
          }
          else
          {
              error1 = UdfCalculation.ErrorConstant.ERROR_LPAREN_EXPECTED;
              return;
          }
        }

        //Checks if there are exactly 2 params
        public bool checkFunction2(List<Token> tokens, int index, int lastIndex)
        {
            // index is taken by value, so this probe never moves the caller's position. It repeats
            // buildFunction2's scan without building anything.
            if (lastIndex - index > 1 && tokens[index + 1].m_tokenType == TokenType.SEP_LPAREN)
            {
                index = index + 1;
                int rightIndex = nextIndexOf(tokens, index + 1, lastIndex, TokenType.SEP_RPAREN);
                if (rightIndex == -1)
                {
                    return false;
                }
                // finds the first comma
                int c1 = nextIndexOf(tokens, index + 1, rightIndex, TokenType.SEP_COMMA);
                if (c1 == -1)
                {
                    return false;
                }
                // Now, checks that there is no second comma
                int c2 = nextIndexOf(tokens, c1 + 1, rightIndex, TokenType.SEP_COMMA);
                // Returns true only when the first comma has no depth-0 successor before ')'. A
                // missing '(' or ')' or no comma gives false, which sends buildValue to its one-
                // or three-argument builder, and that builder then reports the structural error.
                if (c2 == -1)
                {
                    return true;
                }
            }
            return false;
        }

        //Given an array of tokens from the Tokenizer, move through the tokens and does 2 checks.  First, it checks if the formula is irreparably defective.  Therefore, it will return a null instead of a tree if it finds an error with the formula.  Second, it will link the op token to their return types while verifying they are used correctly.
        public ExpressionTree buildTree(List<Token> tokens, int index, int lastIndex, ref UdfCalculation.ErrorConstant error)
        {
            // Ranges are half-open, so index == lastIndex means no tokens, as in "()" or an
            // argument between two adjacent commas.
            if (index == lastIndex) // Empty expression
            {
                error = UdfCalculation.ErrorConstant.ERROR_EMPTY_EXPRESSION ;
                return null;
            }

            // d holds operand subtrees and op holds pending binary operators. d always holds
            // exactly one more entry than op: each reduction pops one operator and two operands
            // and pushes one tree, and each pass pushes one of each.
            Stack<ExpressionTree> d = new Stack<ExpressionTree>();
            Stack<Token> op = new Stack<Token>();

            // The expression must begin with a value. buildValue advances index past it, including
            // a whole function call or parenthesised group.
            ExpressionTree left = buildValue(tokens, ref index, ref lastIndex, ref error);
            if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                return null;

            d.Push(left);            


            // Each pass reads an operator followed by a value, so tokens alternate value,
            // operator, value until lastIndex.
            while (index < lastIndex)
            {
                //an operator at the end of the expression has no right operand
                Token o = tokens[index++];

                // This check runs before the operator test, so a trailing non-operator such as the
                // 2 in "1 2" also gets this error rather than ERROR_OPERATOR_EXPECTED.
                if (index == lastIndex)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_FUNCTION_OR_VALUE_OR_UNARY_OPERATOR_EXPECTED;
                    return null;
                }

                //verifies that the token is an op, otherwise it returns bad formula
                if (!isBinaryOperator(o.m_tokenType))
                {
                    error = UdfCalculation.ErrorConstant.ERROR_OPERATOR_EXPECTED;
                    return null;
                }

                //creates a Tree Node for the right operand
                ExpressionTree right = buildValue(tokens, ref index, ref lastIndex, ref error);
                // right is built before any reduction, but it is pushed only afterwards.
                if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                        return null;

                // With no pending operator there is nothing to combine, and right and o are simply
                // pushed.
                if (op.Count != 0)
                {
                    // A strictly stronger operator waits on the stack. In 1 + 2 * 3 the * is
                    // pushed above +, and its operands are combined first at the end, giving 1 +
                    // (2 * 3).
                    if (higherPrecedence(o.m_tokenType, op.Peek().m_tokenType))
                    {
                    }
                    else
                    {
                        // Otherwise each pending operator of equal or higher precedence is reduced
                        // first. The >= makes same-level operators group left to right, so 8 - 3 -
                        // 2 becomes (8 - 3) - 2, and 1 < 2 < 3 becomes (1 < 2) < 3, whose boolean
                        // left side matchOperator rejects.
                        while (op.Count > 0 && higherEqualPrecedence(op.Peek().m_tokenType, o.m_tokenType))
                        {
                            Token opToken = op.Pop();

                            // right has not been pushed yet, so these pops take the two operands
                            // already on d; the first pop is the right operand.
                            ExpressionTree rightValue = d.Pop();
                            ExpressionTree leftValue  = d.Pop();

                            ExpressionTree subTreeRoot = new ExpressionTree();
                            subTreeRoot.m_left = leftValue;
                            subTreeRoot.m_right = rightValue;
                            subTreeRoot.m_operator = opToken.m_tokenType;

                            // Types are checked as each node forms, so the error comes from the
                            // first reduced operator whose operands do not fit.
                            if (!matchOperator(opToken, leftValue, rightValue, ref error))
                            {
                                return null;
                            }
                            // The node's type comes from getReturnType, so comparison nodes become
                            // boolean and can feed AND, OR, NOT or an IF condition.
                            subTreeRoot.m_returnType = getReturnType(opToken, leftValue, rightValue);
                            d.Push(subTreeRoot);
                        }
                    }
                }

                // Pushing right after the reductions makes it the right operand of o when o is
                // later reduced.
                d.Push(right);
                op.Push(o);
            }

            // op rises strictly in precedence from bottom to top, because o is pushed only after
            // every operator at or above its level is reduced. Popping therefore reduces the
            // tightest-binding operators first.
            while (op.Count > 0)
            {
                Token opToken = op.Pop();
                ExpressionTree rightValue = d.Pop();
                ExpressionTree leftValue = d.Pop();
                ExpressionTree subTreeRoot = new ExpressionTree();
                subTreeRoot.m_left = leftValue;
                subTreeRoot.m_right = rightValue;
                subTreeRoot.m_operator = opToken.m_tokenType;
                if (!matchOperator(opToken, leftValue, rightValue, ref error))
                {
                    return null;
                }
                subTreeRoot.m_returnType = getReturnType(opToken, leftValue, rightValue);
                d.Push(subTreeRoot);
            }

            // By the d/op invariant, exactly one tree is left on d here: the root of this range.
            ExpressionTree root = d.Pop();

            return root;
        }



        //This function creates a tree node based on the first expression in the token array tokens starting at [index] and maxing at [lastIndex].  If the expression is a function, it will parse its arguments and test them.  If the expression has a subexpression in parenthesis, it will call buildTree in place to build a tree based on that subexpression.  Index passed in as a reference WILL be incremented for each recognized token processed.
        public ExpressionTree buildValue(List<Token> tokens, ref int index, ref int lastindex, ref UdfCalculation.ErrorConstant error)
        {
            // The token at index is read without a bounds test. Each caller shown here only calls
            // with index < lastindex.
            ExpressionTree root = null;
            TokenType tokenType = tokens[index].m_tokenType;

            //a subexpression in parenthesis is built recursively; an unmatched parenthesis is a bad formula
            UdfCalculation.ErrorConstant error1, error2;
            // error1 and error2 receive the second- and third-argument codes from the
            // buildFunction helpers. The first-argument and structural code lands directly in
            // error.
            switch (tokenType)
            {
                case TokenType.SEP_LPAREN:
                    // The matching ')' is the first one at depth 0, so "(a + (b)) * c" groups a +
                    // (b) here, and * c is handled afterwards by the calling buildTree.
                    int newIndex = nextIndexOf(tokens, index + 1, lastindex, TokenType.SEP_RPAREN);
                    if (newIndex == -1)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;
                        return null;
                    }
                    root = buildTree(tokens, index + 1, newIndex, ref error);
                    if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                        return null;
                    index = newIndex + 1;
                    break;
                // A ')' where a value should start, as in "1 + )", has no '(' to close.
                case TokenType.SEP_RPAREN:
                    error = UdfCalculation.ErrorConstant.ERROR_UNMATCHED_PARENTHESIS;
                    return null;
                case TokenType.FUNCT_IF:
                    root = new ExpressionTree();
                    // IF always takes three arguments: a condition, the value when true and the
                    // value when false.
                    buildFunction3(tokens, ref index, ref lastindex, ref root.m_left, ref root.m_mid, ref root.m_right, ref error, out error1, out error2);

                    if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                        return null;

                    // Checks run in argument order: condition type, then the second argument's
                    // error, then its type, and so on. The reported error is therefore the first
                    // problem from left to right.
                    if (root.m_left.m_returnType != ReturnType.TYPE_BOOLEAN)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_CONDITION_EXPECTED;
                        return null;
                    }

                    if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                    {
                        error = error1;
                        return null;
                    }

                    // Branch values must be date, numeric or string, so a boolean result such as
                    // IF(c, a > 1, b > 1) is rejected.
                    if (root.m_mid.m_returnType != ReturnType.TYPE_DATE && root.m_mid.m_returnType != ReturnType.TYPE_NUMERIC && root.m_mid.m_returnType != ReturnType.TYPE_STRING)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_STRING_OR_NUMERIC_OR_DATE_EXPECTED;
                        return null;
                    }

                    if (error2 != UdfCalculation.ErrorConstant.NO_ERROR)
                    {
                        error = error2;
                        return null;
                    }

                    // Both branches must share a type, and the message names the type the second
                    // argument set. IF(c, 1, "x") reports ERROR_NUMERIC_EXPECTED.
                    if (root.m_mid.m_returnType != root.m_right.m_returnType)
                    {
                        if (root.m_mid.m_returnType == ReturnType.TYPE_DATE)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_DATE_EXPECTED;
                        }
                        else if (root.m_mid.m_returnType == ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        }
                        else if (root.m_mid.m_returnType == ReturnType.TYPE_STRING)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                        }
                        return null;
                    }

                    root.m_operator = TokenType.FUNCT_IF;
                    root.m_returnType = root.m_right.m_returnType;


                    break;
                // ROUND, CEILING and FLOOR share one check: a numeric value with an optional
                // numeric second argument. The token type itself is kept as m_operator to tell
                // them apart.
                case TokenType.FUNCT_ROUND:
                case TokenType.FUNCT_CEILING:
                case TokenType.FUNCT_FLOOR:
                    root = new ExpressionTree();
                    // checkFunction2 picks the form. When it fails, the call is parsed as one
                    // argument, so ROUND(x, 2, 3) gives "x , 2 , 3" to one buildTree, which stops
                    // at the first comma with ERROR_OPERATOR_EXPECTED.
                    if (checkFunction2(tokens, index, lastindex))
                    {
                        buildFunction2(tokens, ref index, ref lastindex, ref root.m_left, ref root.m_right, ref error, out error1);

                        if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                            return null;


                        if (root.m_left.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }

                        if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                        {
                            error = error1;
                            return null;
                        }

                        if (root.m_right.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }

                    }
                    else
                    {
                        // The one-argument form fills only m_left.
                        buildFunction1(tokens, ref index, ref lastindex, ref root.m_left, ref error);

                        if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                            return null;

                        if (root.m_left.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }
                    root.m_operator = tokenType;
                    root.m_returnType = ReturnType.TYPE_NUMERIC;
                    break;

                // MID takes a string source followed by one or two numeric arguments, and yields a
                // string.
                case TokenType.FUNCT_MID:
                    root = new ExpressionTree();
                    // Anything other than exactly one depth-0 comma goes to the three-argument
                    // builder, which reports a missing comma or parenthesis itself.
                    if (checkFunction2(tokens, index, lastindex))
                    {
                        buildFunction2(tokens, ref index, ref lastindex, ref root.m_left, ref root.m_right, ref error, out error1);

                        if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                            return null;

                        if (root.m_left.m_returnType != ReturnType.TYPE_STRING)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                        {
                            error = error1;
                            return null;
                        }

                        if (root.m_right.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;

                            return null;
                        }
                    }
                    else
                    {
                        buildFunction3(tokens, ref index, ref lastindex, ref root.m_left, ref root.m_mid, ref root.m_right, ref error, out error1, out error2);

                        if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                            return null;

                        if (root.m_left.m_returnType != ReturnType.TYPE_STRING)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                        {
                            error = error1;
                            return null;
                        }

                        if (root.m_mid.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;

                            return null;
                        }

                        if (error2 != UdfCalculation.ErrorConstant.NO_ERROR)
                        {
                            error = error2;
                            return null;
                        }

                        if (root.m_right.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;

                            return null;
                        }
                    }
                    root.m_operator = TokenType.FUNCT_MID;
                    root.m_returnType = ReturnType.TYPE_STRING;
                    break;

                // SUBSTITUTE takes exactly three string arguments and yields a string.
                case TokenType.FUNCT_SUBSTITUTE:
                    root = new ExpressionTree();
                    buildFunction3(tokens, ref index, ref lastindex, ref root.m_left, ref root.m_mid, ref root.m_right, ref error, out error1, out error2);

                    if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                        return null;

                    if (root.m_left.m_returnType != ReturnType.TYPE_STRING)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                    {
                        error = error1;
                        return null;
                    }

                    if (root.m_mid.m_returnType != ReturnType.TYPE_STRING)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    if (error2 != UdfCalculation.ErrorConstant.NO_ERROR)
                    {
                        error = error2;
                        return null;
                    }

                    if (root.m_right.m_returnType != ReturnType.TYPE_STRING)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;

                        return null;
                    }

                    root.m_operator = TokenType.FUNCT_SUBSTITUTE;
                    root.m_returnType = ReturnType.TYPE_STRING;
                    break;

                // LEN takes one string and yields a number.
                case TokenType.FUNCT_LEN:
                    root = new ExpressionTree();
                    buildFunction1(tokens, ref index, ref lastindex, ref root.m_left, ref error);

                    if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                        return null;

                    if (root.m_left.m_returnType != ReturnType.TYPE_STRING)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    root.m_operator = TokenType.FUNCT_LEN;
                    root.m_returnType = ReturnType.TYPE_NUMERIC;
                    break;

                // SEARCH takes two strings, or two strings plus a numeric third argument, and
                // yields a number.
                case TokenType.FUNCT_SEARCH:
                    root = new ExpressionTree();
                    if (checkFunction2(tokens, index, lastindex))
                    {
                        root = new ExpressionTree();
                        buildFunction2(tokens, ref index, ref lastindex, ref root.m_left, ref root.m_right, ref error, out error1);

                        if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                            return null;

                        if (root.m_left.m_returnType != ReturnType.TYPE_STRING)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                        {
                            error = error1;
                            return null;
                        }

                        if (root.m_right.m_returnType != ReturnType.TYPE_STRING)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }
                    }
                    else
                    {
                        buildFunction3(tokens, ref index, ref lastindex, ref root.m_left, ref root.m_mid, ref root.m_right, ref error, out error1, out error2);

                        if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                            return null;

                        if (root.m_left.m_returnType != ReturnType.TYPE_STRING)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                        {
                            error = error1;
                            return null;
                        }

                        if (root.m_mid.m_returnType != ReturnType.TYPE_STRING)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                            return null;
                        }

                        if (error2 != UdfCalculation.ErrorConstant.NO_ERROR)
                        {
                            error = error2;
                            return null;
                        }

                        // Only the optional third argument is numeric; the first two must be
                        // strings in both forms.
                        if (root.m_right.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;

                            return null;
                        }
                    }
                    root.m_operator = TokenType.FUNCT_SEARCH;
                    root.m_returnType = ReturnType.TYPE_NUMERIC;
                    break;

                // TEXT takes a number with an optional numeric second argument and yields a
                // string.
                case TokenType.FUNCT_TEXT:
                    root = new ExpressionTree();
                    if (checkFunction2(tokens, index, lastindex))
                    {
                        buildFunction2(tokens, ref index, ref lastindex, ref root.m_left, ref root.m_right, ref error, out error1);

                        if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                            return null;

                        if (root.m_left.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }

                        if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                        {
                            error = error1;
                            return null;
                        }

                        if (root.m_right.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }
                    else
                    {
                        buildFunction1(tokens, ref index, ref lastindex, ref root.m_left, ref error);

                        if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                            return null;

                        if (root.m_left.m_returnType != ReturnType.TYPE_NUMERIC)
                        {
                            error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                            return null;
                        }
                    }
                    root.m_operator = TokenType.FUNCT_TEXT;
                    root.m_returnType = ReturnType.TYPE_STRING;
                    break;

                // VALUE is the reverse direction of TEXT: it takes one string and yields a number.
                case TokenType.FUNCT_VALUE:
                    root = new ExpressionTree();
                    buildFunction1(tokens, ref index, ref lastindex, ref root.m_left, ref error);

                    if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                        return null;

                    if (root.m_left.m_returnType != ReturnType.TYPE_STRING)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                        return null;
                    }

                    root.m_operator = TokenType.FUNCT_VALUE;
                    root.m_returnType = ReturnType.TYPE_NUMERIC;
                    break;

                // DATE builds a date-typed node from three numeric arguments. Apart from this,
                // dates come only from date fields, date arithmetic or an IF whose branches are
                // dates.
                case TokenType.FUNCT_DATE:
                    root = new ExpressionTree();
                    buildFunction3(tokens, ref index, ref lastindex, ref root.m_left, ref root.m_mid, ref root.m_right, ref error, out error1, out error2);

                    if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                        return null;

                    if (root.m_left.m_returnType != ReturnType.TYPE_NUMERIC)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        return null;
                    }

                    if (error1 != UdfCalculation.ErrorConstant.NO_ERROR)
                    {
                        error = error1;
                        return null;
                    }

                    if (root.m_mid.m_returnType != ReturnType.TYPE_NUMERIC)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;

                        return null;
                    }

                    if (error2 != UdfCalculation.ErrorConstant.NO_ERROR)
                    {
                        error = error2;
                        return null;
                    }

                    if (root.m_right.m_returnType != ReturnType.TYPE_NUMERIC)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;

                        return null;
                    }

                    root.m_operator = TokenType.FUNCT_DATE;
                    root.m_returnType = ReturnType.TYPE_DATE;
                    break;

                // The four date-part functions each take one date and return a number. tokenType
                // is stored as the operator so they stay distinct.
                case TokenType.FUNCT_DAY:
                case TokenType.FUNCT_MONTH:
                case TokenType.FUNCT_YEAR:
                case TokenType.FUNCT_DAYOFWEEK:
                    root = new ExpressionTree();
                    buildFunction1(tokens, ref index, ref lastindex,ref root.m_left, ref error);

                    if (error != UdfCalculation.ErrorConstant.NO_ERROR)
                        return null;


                    if (root.m_left.m_returnType != ReturnType.TYPE_DATE)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_DATE_EXPECTED;
                        return null;
                    }

                    root.m_operator = tokenType;
                    root.m_returnType = ReturnType.TYPE_NUMERIC;
                    break;

                // NOT binds to the single value after it, not to a whole expression. NOT x = 1
                // reads NOT x first and fails with ERROR_CONDITION_EXPECTED, since no single field
                // or constant is boolean; NOT (x = 1) works.
                case TokenType.OP_NOT:

                    root = new ExpressionTree();

                    root.m_operator = tokenType;
                    root.m_returnType = ReturnType.TYPE_BOOLEAN;

                    // Steps past NOT. If nothing follows inside the range, the operand is missing.
                    index = index + 1;
                    if (index == lastindex)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_FUNCTION_OR_VALUE_OR_UNARY_OPERATOR_EXPECTED;
                        return null;
                    }



                    // Recursion allows stacked prefixes such as NOT NOT (a > b).
                    root.m_left = buildValue(tokens, ref index, ref lastindex, ref error);
                    if (root.m_left == null)
                        return null;

                    if (root.m_left.m_returnType != ReturnType.TYPE_BOOLEAN)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_CONDITION_EXPECTED;
                        return null;
                    }

                    break;
                // A '-' at value position is unary negation of the next value only, so -2 * 3 is
                // (-2) * 3. Its operand must be numeric, so negating a date fails.
                case TokenType.OP_SUBTRACT:

                    root = new ExpressionTree();

                    root.m_operator = tokenType;
                    root.m_returnType = ReturnType.TYPE_NUMERIC;

                    index = index + 1;
                    if (index == lastindex)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_FUNCTION_OR_VALUE_OR_UNARY_OPERATOR_EXPECTED;
                        return null;
                    }



                    // The operand is stored in m_left only; m_right is not set on unary nodes.
                    root.m_left = buildValue(tokens, ref index, ref lastindex, ref error);
                    if (root.m_left == null)
                        return null;

                    if (root.m_left.m_returnType != ReturnType.TYPE_NUMERIC)
                    {
                        error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        return null;
                    }

                    break;
                // Leaves keep their token for later use. No operator or children are set on them
                // here.
                case TokenType.CONST_NUM:
                case TokenType.FIELD_NUM:
                    root = new ExpressionTree();

                    //current num
                    root.m_returnType = ReturnType.TYPE_NUMERIC;
                    root.m_token = tokens[index];
                    index = index + 1;
                    break;
                // String constants and string fields become string leaves.
                case TokenType.CONST_STR:
                case TokenType.FIELD_STR:
                    root = new ExpressionTree();

                    //current string
                    root.m_returnType = ReturnType.TYPE_STRING;
                    root.m_token = tokens[index];
                    index = index + 1;
                    break;
                // There is no case for a date constant, so dates enter as date fields, DATE(...)
                // or date arithmetic.
                case TokenType.FIELD_DATE:
                    root = new ExpressionTree();

                    //current date
                    root.m_returnType = ReturnType.TYPE_DATE;
                    root.m_token = tokens[index];
                    index = index + 1;
                    break;
                // Anything else at value position fails here: a comma, a binary operator other
                // than '-', or a field token parse did not resolve.
                default:

                    error = UdfCalculation.ErrorConstant.ERROR_FUNCTION_OR_VALUE_OR_UNARY_OPERATOR_EXPECTED;

                    return null;
            }

            return root;
        }

        /// <summary>
        /// Validates one binary node in two stages. First, the left operand's type must suit the
        /// operator; then the right operand must match the left, except for the date arithmetic
        /// pairs allowed below.
        /// </summary>
        public bool matchOperator(Token opToken, ExpressionTree leftValue, ExpressionTree rightValue, ref UdfCalculation.ErrorConstant error)
        {
            if (opToken == null || leftValue == null || rightValue == null)
                return false;

            if (!isBinaryOperator(opToken.m_tokenType))
            {
                error = UdfCalculation.ErrorConstant.ERROR_OPERATOR_EXPECTED;
                return false;
            }

            // Comparisons accept date, string or numeric on the left but never boolean, so two
            // conditions cannot be compared with = or <>.
            if (isComparisonOperator(opToken.m_tokenType))
            {
                if (leftValue.m_returnType != ReturnType.TYPE_DATE && leftValue.m_returnType != ReturnType.TYPE_STRING && leftValue.m_returnType != ReturnType.TYPE_NUMERIC)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC_DATE;
                    return false;
                }
            }
            else if (isBooleanOperator(opToken.m_tokenType))
            {
                if (leftValue.m_returnType != ReturnType.TYPE_BOOLEAN)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_LEFT_OPERAND_NOT_CONDITION;
                    return false;
                }
            }
            else if (opToken.m_tokenType == TokenType.OP_ADD)
            {
                // + accepts strings, numbers and dates on the left; two dates added together are
                // refused further down.
                if (leftValue.m_returnType != ReturnType.TYPE_STRING && leftValue.m_returnType != ReturnType.TYPE_NUMERIC && leftValue.m_returnType != ReturnType.TYPE_DATE)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC_DATE;
                    return false;
                }
            }
            else if (opToken.m_tokenType == TokenType.OP_SUBTRACT)
            {
                // - accepts only dates and numbers, so subtracting strings fails with
                // ERROR_LEFT_OPERAND_NOT_DATE_NUMERIC.
                if (leftValue.m_returnType != ReturnType.TYPE_DATE && leftValue.m_returnType != ReturnType.TYPE_NUMERIC)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_LEFT_OPERAND_NOT_DATE_NUMERIC;
                    return false;
                }
            }
            else if (isMathOperator(opToken.m_tokenType))
            {
                // + and - were caught above, so only * and / reach this branch, and they need a
                // numeric left side.
                if (leftValue.m_returnType != ReturnType.TYPE_NUMERIC)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_LEFT_OPERAND_NOT_NUMERIC;
                    return false;
                }
            }


            // Mixed types are allowed only for date + number, date - number and number + date. Any
            // other mix is reported by the left operand's type.
            if (leftValue.m_returnType != rightValue.m_returnType)
            {
                if (opToken.m_tokenType == TokenType.OP_ADD || opToken.m_tokenType == TokenType.OP_SUBTRACT)
                {
                    // date + 5 and date - 5 pass, and 5 + date passes. 5 - date does not: it falls
                    // through to the general message, giving ERROR_NUMERIC_EXPECTED from its
                    // numeric left side.
                    if (leftValue.m_returnType == ReturnType.TYPE_DATE && rightValue.m_returnType == ReturnType.TYPE_NUMERIC)
                    {
                        return true;
                    }
                    else if (opToken.m_tokenType == TokenType.OP_ADD && leftValue.m_returnType == ReturnType.TYPE_NUMERIC && rightValue.m_returnType == ReturnType.TYPE_DATE)
                    {
                        return true;
                    }
                    else if (leftValue.m_returnType == ReturnType.TYPE_DATE)
                    {
                        // A date on the left with any non-numeric right, such as date + "x", needs
                        // a number.
                        error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                        return false;
                    }
                }

                // The message names the type the right operand should have had, which is the
                // left's type: "a" = 1 reports ERROR_STRING_EXPECTED.
                if (leftValue.m_returnType == ReturnType.TYPE_DATE)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_DATE_EXPECTED;
                }
                else if (leftValue.m_returnType == ReturnType.TYPE_NUMERIC)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                }
                else if (leftValue.m_returnType == ReturnType.TYPE_STRING)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_STRING_EXPECTED;
                }
                return false;
            }

            // Matching types pass, except that two dates cannot be added. date - date is allowed,
            // and getReturnType makes it numeric.
            if (opToken.m_tokenType == TokenType.OP_ADD)
            {
                if (leftValue.m_returnType == ReturnType.TYPE_DATE)
                {
                    error = UdfCalculation.ErrorConstant.ERROR_NUMERIC_EXPECTED;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first index in the half-open range [firstIndex, lastIndex) that holds
        /// searchToken at parenthesis depth 0, or -1. In "( a , ( b , c ) )", a comma search that
        /// starts after the first '(' finds the comma after a, and a ')' search skips the inner
        /// pair and finds the outer one.
        /// </summary>
        private int nextIndexOf(List<Token> tokens, int firstIndex, int lastIndex, TokenType searchToken)
        {
            // A range where firstIndex is past lastIndex gives a negative count, and the loop
            // never runs.
            int count = lastIndex - firstIndex;
            int context = 0;

            while (0 < count--)
            {
                // The match test comes before the depth updates, so a search for ')' returns a
                // depth-0 ')' instead of treating it as a closer.
                if (tokens[firstIndex].m_tokenType == searchToken && context == 0)
                {
                    return firstIndex;
                }
                else if (tokens[firstIndex].m_tokenType == TokenType.SEP_LPAREN)
                {
                    // Nothing matches inside nested parentheses, so the argument commas of inner
                    // calls never split the outer call.
                    context++;
                }
                else if (tokens[firstIndex].m_tokenType == TokenType.SEP_RPAREN)
                {
                    if (context > 0)
                    {
                        context--;
                    }
                    else
                    {
                        // A depth-0 ')' that is not the target means the enclosing group ends
                        // first. Tokens beyond it are out of reach, so -1 is returned.
                        return -1;
                    }
                }

                firstIndex++;
            }

            return -1;
        }

        /// <summary>
        /// Twelve operators can join two operands. NOT is absent because buildValue handles it as a
        /// prefix; '-' is listed here and is also accepted as a prefix by buildValue.
        /// </summary>
        private bool isBinaryOperator(TokenType t)
        {
            switch (t)
            {
                case TokenType.OP_ADD:
                case TokenType.OP_SUBTRACT:
                case TokenType.OP_MULTIPLY:
                case TokenType.OP_DIVIDE:
                case TokenType.OP_OR:
                case TokenType.OP_AND:
                case TokenType.OP_NOTEQUAL:
                case TokenType.OP_EQUAL:
                case TokenType.OP_GREATERTHAN:
                case TokenType.OP_LESSTHAN:
                case TokenType.OP_GREATEREQUAL:
                case TokenType.OP_LESSEQUAL:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// In matchOperator only * and / reach the check that uses this, since + and - are tested
        /// first.
        /// </summary>
        private bool isMathOperator(TokenType t)
        {
            switch (t)
            {
                case TokenType.OP_ADD:
                case TokenType.OP_SUBTRACT:
                case TokenType.OP_MULTIPLY:
                case TokenType.OP_DIVIDE:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// These six operators share precedence 300 and always yield a boolean node.
        /// </summary>
        private bool isComparisonOperator(TokenType t)
        {
            switch (t)
            {
                case TokenType.OP_NOTEQUAL:
                case TokenType.OP_EQUAL:
                case TokenType.OP_GREATERTHAN:
                case TokenType.OP_LESSTHAN:
                case TokenType.OP_GREATEREQUAL:
                case TokenType.OP_LESSEQUAL:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Includes NOT, but matchOperator only sees binary tokens, so there only AND and OR take
        /// this branch.
        /// </summary>
        private bool isBooleanOperator(TokenType t)
        {
            switch (t)
            {
                case TokenType.OP_OR:
                case TokenType.OP_AND:
                case TokenType.OP_NOT:
                    return true;
                default:
                    break;
            }
            return false;
        }

        private bool isUnaryOperator(TokenType t)
        {
            switch (t)
            {
                case TokenType.OP_NOT:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Higher numbers bind tighter: OR 100, AND 200, comparisons 300, + and - 400, * and / 500.
        /// So a = 1 OR b = 2 AND c = 3 groups as (a = 1) OR ((b = 2) AND (c = 3)).
        /// </summary>
        private int getPrecedence(TokenType a)
        {
            // An unlisted token keeps 0. buildTree only compares tokens that passed
            // isBinaryOperator, and each of those has a value above 0.
            int precedence = 0;

            if (a == TokenType.OP_OR)
            {
                precedence = 100;
            }
            else if (a == TokenType.OP_AND)
            {
                precedence = 200;
            }
            else if (isComparisonOperator(a))
            {
                precedence = 300;
            }
            else if (a == TokenType.OP_ADD || a == TokenType.OP_SUBTRACT)
            {
                precedence = 400;
            }
            else if (a == TokenType.OP_MULTIPLY || a == TokenType.OP_DIVIDE)
            {
                precedence = 500;
            }

            return precedence;
        }

        /// <summary>
        /// The strict comparison decides in buildTree whether a new operator may wait above the
        /// stack top without reducing it.
        /// </summary>
        private bool higherPrecedence(TokenType a, TokenType b)
        {
            int ai = getPrecedence(a);
            int bi = getPrecedence(b);
            return ai > bi;
        }

        /// <summary>
        /// The non-strict comparison makes equal precedence trigger a reduction as well, which
        /// gives left-to-right grouping.
        /// </summary>
        private bool higherEqualPrecedence(TokenType a, TokenType b)
        {
            int ai = getPrecedence(a);
            int bi = getPrecedence(b);
            return ai >= bi;
        }

        /// <summary>
        /// Both callers call this only after matchOperator succeeded, so it does not reject
        /// combinations; it maps the accepted ones to a result type.
        /// </summary>
        private ReturnType getReturnType(Token t, ExpressionTree a, ExpressionTree b)
        {
            // date - date gives a number; date - number, date + number and number + date stay
            // dates.
            if (t.m_tokenType == TokenType.OP_SUBTRACT && a.m_returnType == ReturnType.TYPE_DATE && b.m_returnType == ReturnType.TYPE_DATE)
            {
                return ReturnType.TYPE_NUMERIC;
            }
            else if (t.m_tokenType == TokenType.OP_SUBTRACT && a.m_returnType == ReturnType.TYPE_DATE && b.m_returnType == ReturnType.TYPE_NUMERIC)
            {
                return ReturnType.TYPE_DATE;
            }
            else if (t.m_tokenType == TokenType.OP_ADD && a.m_returnType == ReturnType.TYPE_DATE && b.m_returnType == ReturnType.TYPE_NUMERIC)
            {
                return ReturnType.TYPE_DATE;
            }
            else if (t.m_tokenType == TokenType.OP_ADD && a.m_returnType == ReturnType.TYPE_NUMERIC && b.m_returnType == ReturnType.TYPE_DATE)
            {
                return ReturnType.TYPE_DATE;
            }
            else if (isComparisonOperator(t.m_tokenType))
            {
                return ReturnType.TYPE_BOOLEAN;
            }
            else
            {
                // The remaining cases keep the left type: numbers stay numeric under arithmetic,
                // string + string stays a string, and AND and OR stay boolean.
                return a.m_returnType;
            }
        }
    }
}
