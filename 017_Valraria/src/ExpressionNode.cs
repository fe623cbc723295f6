using Valraria.SharedUtilities.Calculation;

/// <summary>
/// An representation of a node of an Expression Tree
/// </summary>
internal class ExpressionNode
{
    // Public Properties
    public  ReturnType ResultType;
    /// <summary>
    /// Starts as TokenType.NULL until the node is filled from a token.
    /// </summary>
    public  TokenType TokenKind;
    public  ExpressionNode Left;
    public  ExpressionNode Right;
    /// <summary>
    /// Kept apart from Left and Right; the code here does not use it.
    /// </summary>
    public  ExpressionNode Next;
    public  Token Token;

    // Constructor
    public ExpressionNode()
    {
        this.TokenKind = TokenType.NULL;
        this.Left = null;
        this.Right = null;
        this.Next = null;
        this.ResultType = ReturnType.TYPE_UNKNOWN;
        this.Token = null;
    }
}
