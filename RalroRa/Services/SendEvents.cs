/*
 * Names the request Ids this client sends, as string constants equal to their names. Several have
 * a matching reply Id in RecvEvents formed by adding "Done" or "Failure", such as Clear with
 * ClearDone and ClearFailure.
 */
namespace RalroRa.Services
{
    class SendEvents
    {
        public const string Login = "Login";
        public const string Logout = "Logout";
        public const string Clear = "Clear";
        public const string SwitchAccount = "SwitchAccount";
        public const string Transfer = "Transfer";
        public const string ReadAccountList = "ReadAccountList";
        public const string ReadTransrate = "ReadTransrate";
        public const string EnjoyContact = "EnjoyContact";
        public const string ReadVersion = "ReadVersion";
        public const string ReadOP = "ReadOP";
        public const string ReadDialRule = "ReadDialRule";
        public const string PutRecordUrlDone = "PutRecordUrlDone";
        /// <summary>
        /// Has the same value as RecvEvents.UpgradeMccs, so the outgoing and incoming Id are the
        /// same string.
        /// </summary>
        public const string UpgradeMccs = "UpgradeMccs";
        public const string ReadOrderMsg = "ReadOrderMsg";
    }
}
