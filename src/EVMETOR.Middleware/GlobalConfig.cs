/*
 * Holds middleware settings on one shared Current instance. The service name defaults to pgsql and
 * the port to 5432.
 */
namespace EVMETOR.Middleware
{
    public class GlobalConfig
    {
        public static readonly GlobalConfig Current = new GlobalConfig();

        public string ClientType { get; set; }

        /// <summary>
        /// pgsql服务名
        /// </summary>
        public string PgServerName { get; set; } = "pgsql";

        public int PgServerPort { get; set; } = 5432;

        public string PGSQLConnectionStrings { get; set; }
    }
}
