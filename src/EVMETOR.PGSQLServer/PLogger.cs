/*
 * Passes messages on to the core Logger at INFO level.
 */
using EVMETOR.Core;

namespace EVMETOR.PGSQLServer
{
    public static class PLogger
    {
        public static void Log(string message)
        {
            Logger.Info(message);
        }
    }
}
