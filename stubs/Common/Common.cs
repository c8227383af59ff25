// Replacement for the outside library Common: the two data-service callers and
// Security.DecryptQueryString, the counterpart of BLLBarCode.DesEncrypt.
using System.Configuration;
using XFrame;
using XFrame.Util;

namespace Common
{
    /// <summary>Calls the tenant's ERP data service at the given address.</summary>
    public class QPYunERPServerCaller : ServerCaller
    {
        // The rent id picks the tenant's shard; the replacement service holds one.
        public QPYunERPServerCaller(int rentId, string url) : base(url) { }
    }

    /// <summary>Calls the platform's data center, whose address is the setting LorsaNex.SOA.URL.</summary>
    public class DataCenterServerCaller : ServerCaller
    {
        public DataCenterServerCaller() : base(ConfigurationManager.AppSettings["LorsaNex.SOA.URL"]) { }
    }

    public class Security
    {
        public string DecryptQueryString(string value) { return Coder.Decrypt(value); }
    }
}
