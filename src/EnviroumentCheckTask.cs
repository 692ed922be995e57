/*
 * Startup task with Order 1 that checks the client is registered by requiring the client config
 * file to exist. It copies each top-level XML element of that file onto the writable ClientConfig
 * property with the same name. It then fixes the port, fills in defaults for ClientType and
 * MainPosIp and, for client types other than "0", builds the PostgreSQL connection string shared
 * with the middleware config. POSInitialization finds it, sorts it with the other tasks by Order
 * and runs it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;


using EVMETOR.Core;
using EVMETOR.Middleware;

using EVMETOR.PGSQLServer;

namespace EVMETOR.PGDataTool
{
    public class EnviroumentCheckTask : IStartupTask
    {
        /// <summary>
        /// 获取执行顺序
        /// </summary>
        public int Order
        {
            // POSInitialization sorts tasks by ascending Order, so this value sets where the check
            // runs in that sequence.
            get { return 1; }
        }

        /// <summary>
        /// 获取当前任务描述
        /// </summary>
        public string Description
        {
            get { return "程序运行环境检查"; }
        }
        /// <summary>
        /// 执行初始化任务
        /// </summary>
        public void Execute()
        {

            //检查是否有系统配置文件，如果没有表明未注册，不需要执行下面的代码
            if (!File.Exists(ClientConfig.Current.Enviroument.ConfigFile))
            {
                // The caller shows this message in a box and stops running tasks, which makes
                // Initialize exit the process.
                throw new Exception("当前客户端未注册，不需要备份还原！");
            }

            // Read-only properties are left out, so an XML element naming one of them is ignored.
            IEnumerable<PropertyInfo> enviroumentProperties = typeof(ClientConfig).GetProperties().Where(p => p.CanWrite);
            //从文件加载默认环境变量
            using (IEnumerator<XElement> settingElements = XDocument
                .Load(ClientConfig.Current.Enviroument.ConfigFile).Root.Elements().GetEnumerator())
            {
                while (settingElements.MoveNext())
                {
                    XElement envSetting = settingElements.Current;

                    // Names are compared case-sensitively, and an element with no matching
                    // property gives null and is skipped.
                    PropertyInfo enviroumentProperty = enviroumentProperties.Where(p => p.Name.Equals(envSetting.Name.ToString())).SingleOrDefault();


                    if (enviroumentProperty != null)
                    {

                        object convertedValue = envSetting.Value.TryConvert(enviroumentProperty.PropertyType, false);

                        // Values go into the shared ClientConfig.Current instance, so a repeated
                        // element name means the last one in the file wins.
                        enviroumentProperty.SetValue(ClientConfig.Current, convertedValue, null);
                    }
                }
            }

            // This runs after the file is loaded, so any PgSqlPort value from the file is
            // replaced.
            ClientConfig.Current.PgSqlPort = 5432;

            // An empty value, including one loaded from the file, falls back to "0", which also
            // skips the connection-string block below.
            if (string.IsNullOrEmpty(ClientConfig.Current.ClientType))
            {
                ClientConfig.Current.ClientType = "0";
            }

            if (string.IsNullOrEmpty(ClientConfig.Current.MainPosIp))
            {
                ClientConfig.Current.MainPosIp = "127.0.0.1";
            }

            if (ClientConfig.Current.ClientType != "0")
            {
                PgConfig.Current.ServerIp = string.IsNullOrEmpty(ClientConfig.Current.MainPosIp) ? "127.0.0.1" : ClientConfig.Current.MainPosIp;
                PgConfig.Current.PGSQLConnectionStrings = string.Format(@"PORT={1};server={0};uid=issfoodv6;pwd=YOUR_DB_PASSWORD;database=isscyms3_branch;Protocol=3;Pooling=true;MinPoolSize=1;MaxPoolSize=1000;ConnectionLifeTime=150", PgConfig.Current.ServerIp, GlobalConfig.Current.PgServerPort);


                // Copying the string keeps the middleware and the PGSQLServer config pointed at
                // the same database.
                EVMETOR.Middleware.GlobalConfig.Current.PGSQLConnectionStrings = EVMETOR.PGSQLServer.PgConfig.Current.PGSQLConnectionStrings;
            }
        }
    }
}
