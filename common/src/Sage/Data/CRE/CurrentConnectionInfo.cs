using System.Configuration;

namespace Sage.Data.CRE
{
    /// <summary>
    /// The accounting connection of the running program, from its appSettings
    /// AccountingDataFolder, AccountingUserId and AccountingEncryptedPassword.
    /// </summary>
    public static class CurrentConnectionInfo
    {
        public static AccountingConnectionInfo GetAccountingInfo()
        {
            return new AccountingConnectionInfo(ConfigurationManager.AppSettings["AccountingDataFolder"], ConfigurationManager.AppSettings["AccountingUserId"], ConfigurationManager.AppSettings["AccountingEncryptedPassword"]);
        }
    }
}
