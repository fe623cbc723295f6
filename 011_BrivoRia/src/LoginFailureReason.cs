namespace BrivoRia
{
    /// <summary>Why a login failed; the dialogs map these numbers to their messages.</summary>
    public enum LoginFailureReason
    {
        AuthFailure = 0,
        BadRequest = 1,
        Unauthorized = 2,
        AccountDisabled = 3
    }
}
