namespace Sage.Data.CRE
{
    /// <summary>
    /// The accounting data folder and the user who opens it.
    /// </summary>
    public class AccountingConnectionInfo
    {
        private readonly string _database;
        private readonly string _userId;
        private readonly string _encryptedPassword;

        public AccountingConnectionInfo(string database, string userId, string encryptedPassword)
        {
            _database = database;
            _userId = userId;
            _encryptedPassword = encryptedPassword;
        }

        /// <summary>
        /// The accounting data folder.
        /// </summary>
        public string Database
        {
            get { return _database; }
        }

        public string UserId
        {
            get { return _userId; }
        }

        public string EncryptedPassword
        {
            get { return _encryptedPassword; }
        }
    }
}
