using Sage.Data.CRE;

namespace Sage.Data.AOF
{
    /// <summary>
    /// Data access over one accounting connection.
    /// </summary>
    public class DataAccessor
    {
        private readonly AccountingConnectionInfo _connectionInfo;

        public DataAccessor(AccountingConnectionInfo connectionInfo)
        {
            _connectionInfo = connectionInfo;
        }
    }
}
