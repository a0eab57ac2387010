namespace NntpApp.nntp.zalrador
{
    /// <summary>
    /// Each property reads the current configuration and account status on every access, so results
    /// follow live changes to the account state.
    /// </summary>
    public class ZalraDorPermission
    {
        public static bool ChatWriteAllowed
        {
            get
            {
                // chat write is allowed if a user account is configured
                // and the account is not expired
                return AppConfig.Instance.IsAccountConfigured() && !AppConfig.Instance.IsTrialExpired();
            }
        }
        /// <summary>
        /// Admins may kick-vote even when renaming is not allowed; everyone else needs rename
        /// permission.
        /// </summary>
        public static bool ChatKickvotingAllowed
        {
            get
            {
                // kickvoting is allowed if a user account is configured
                // and the account is not expired
                // and if the user is "admin" or "rename allowed" (ie not a traffic account)
                return AppConfig.Instance.IsAccountConfigured()
                    && (Program.RenameAllowed || Program.IsChatAdmin)
                    && !AppConfig.Instance.IsTrialExpired();
            }
        }
        public static bool FilegroupRenameAllowed {
            get {
                // renaming a filegroup is only allowed when user 
                // is configured and rename is allowed and the account is not expired
                return AppConfig.Instance.IsAccountConfigured()
                    && Program.RenameAllowed
                    && !AppConfig.Instance.IsTrialExpired();
            }
        }
        public static bool CreateCommentAllowed
        {
            get
            {
                // creating a comment is allowed if a user account is configured
                // and the account is not expired
                return AppConfig.Instance.IsAccountConfigured() && !AppConfig.Instance.IsTrialExpired();
            }
        }
        /// <summary>
        /// Unlike the other actions, uploading does not check trial or traffic expiry, so it stays
        /// available after a trial expires.
        /// </summary>
        public static bool CreateUploadAllowed
        {
            get
            {
                // upload is allowed if a user account is configured
                return AppConfig.Instance.IsAccountConfigured();
            }
        }
        public static bool CreateNzbAllowed
        {
            get
            {
                // creating NZB files is allowed if the user is configured and not expired
                return AppConfig.Instance.IsAccountConfigured() && !AppConfig.Instance.IsTrialExpired();
            }
        }
        /// <summary>
        /// Depends only on the account type, not on expiry or traffic limits.
        /// </summary>
        public static bool FlatrateAvailable
        {
            get
            {
                // a flatrate package is available if a user is configured 
                // and has a full ZalraDor account
                return AppConfig.Instance.IsAccountConfigured() && !AppConfig.Instance.IsTrialAccount();
            }
        }
        public static bool TrialExpired
        {
            get
            {
                // With no account configured there is nothing to expire; callers combine this with
                // IsAccountConfigured themselves.
                if (!AppConfig.Instance.IsAccountConfigured())
                {
                    return false;
                }
                if (AccountStatusUpdater.Instance.IsAccountDisabled)
                {
                    // account disabled status overrides other rules
                    return true;
                }
                // A download limit alone never expires a full account with flatrate enabled; it
                // expires trial accounts, and full accounts with flatrate disabled.
                if (AccountStatusUpdater.Instance.DownloadLimitReached)
                {
                    // reached the download traffic limit
                    // this is ok when the user has a flatrate package
                    if (AppConfig.Instance.IsTrialAccount() || !AppConfig.Instance.GetFlatrateEnabled() )
                    {
                        // but it is a problem with trial accounts and accounts
                        // with disabled flatrate
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// TrialExpired already returns false for unconfigured accounts, so the configured check
        /// here is what blocks them.
        /// </summary>
        public static bool DownloadAllowed
        {
            get
            {
                // downloading is only allowed when user is properly configured
                // and the account is not expired
                return AppConfig.Instance.IsAccountConfigured() && !TrialExpired;
            }
        }
    }
}
