namespace Zensatec.ClientModel
{
    /// <summary>
    /// The outside account a user signed in with; None is an own account.
    /// </summary>
    public enum OAuthType
    {
        None,
        QQ,
        WeChat,
        Weibo,
        Google,
        Apple
    }

    public static class OAuthTypeExtension
    {
        /// <summary>
        /// Only these get a sign-in page from IUserManager.GetAuthenticationUrl.
        /// </summary>
        public static bool IsLoginSupported(this OAuthType type)
        {
            return type == OAuthType.QQ || type == OAuthType.Weibo;
        }
    }
}
