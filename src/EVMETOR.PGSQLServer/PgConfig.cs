/*
 * Holds PostgreSQL folder paths and connection settings on one shared Current instance. The bin
 * and data folders are derived from the base folder.
 */
using System;
using System.IO;

namespace EVMETOR.PGSQLServer
{
    public class PgConfig
    {
        public static readonly PgConfig Current = new PgConfig();

        /// <summary>
        /// pgsql安装目录，默认为程序目录下的pgsql
        /// </summary>
        public string _pgBasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pgsql");

        public string _pgBinPath;

        public string _pgDataPath;

        public PgConfig()
        {
            // Both paths are derived only here. Changing _pgBasePath later leaves them as they
            // were, and because they are public fields, callers can reassign them directly.
            _pgBinPath = Path.Combine(_pgBasePath, "bin");
            _pgDataPath = Path.Combine(_pgBasePath, "data");
        }

        public string ServerIp { get; set; }

        public string PGSQLConnectionStrings { get; set; }
    }
}
