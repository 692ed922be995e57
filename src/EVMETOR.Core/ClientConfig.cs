/*
 * Keeps client settings on one shared Current instance, together with the settings file path,
 * which is fixed to the program folder.
 */
using System;
using System.IO;

namespace EVMETOR.Core
{
    /// <summary>
    /// 客户端配置，由系统配置文件加载
    /// </summary>
    public class ClientConfig
    {
        /// <summary>
        /// This one instance is shared by all callers. Its properties stay null or zero until
        /// something sets them.
        /// </summary>
        public static readonly ClientConfig Current = new ClientConfig();

        /// <summary>
        /// 0:未注册，1:主收银，2:从收银
        /// </summary>
        public string ClientType { get; set; }

        public string MainPosIp { get; set; }

        public int PgSqlPort { get; set; }

        public Enviroument Enviroument { get; } = new Enviroument();
    }

    /// <summary>
    /// 运行环境
    /// </summary>
    public class Enviroument
    {
        /// <summary>
        /// 系统配置文件，客户端注册时写入程序目录
        /// </summary>
        public string ConfigFile { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientConfig.xml");
    }
}
