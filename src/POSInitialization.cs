/*
 * Start-up sequence for the backup and restore tool. It reads the client type from the registry
 * and only lets type "1" continue. It checks that the PostgreSQL Windows service exists and, if
 * the service's ImagePath does not contain the configured bin path, rebuilds the bin, base and
 * data paths from that service's executable. Every IStartupTask found by the type finder is then
 * created, sorted by Order and run, and the first failure shows a message and stops. Initialize
 * exits the process if any step fails, and otherwise shows FrmMain modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

using EVMETOR.Core;
using EVMETOR.Core.Utils;
using EVMETOR.Middleware;
using EVMETOR.Middleware.Utils;

using EVMETOR.PGSQLServer;


namespace EVMETOR.PGDataTool
{
    public class POSInitialization : IInitialization
    {
        /// <summary>
        /// Set in the constructor and used by RunStartupTask to find the IStartupTask
        /// implementations.
        /// </summary>
        private ITypeFinder _typeFinder;
        public POSInitialization()
        {

            _typeFinder = new AppDomainTypeFinder();
        }

        public void Initialize()
        {
            if (!RunStartupTask())
            {
                // The exit code is 0 even after a failure, and the main form is never opened.
                Environment.Exit(0);
            }


            FrmMain frmMain = new FrmMain();
            frmMain.ShowInTaskbar = true;
            // ShowDialog blocks, so Initialize, and Main after it, returns only when the main form
            // closes.
            frmMain.ShowDialog();
        }

        private bool RunStartupTask()
        {
            // A missing or empty registry value is treated as "1" below.
            string varClientType = RegistryStorage.OpenAfterStart(@"Software\evmetor\isshsk9\setup", "ClientType");//1:主收银，2：从收银

            if (string.IsNullOrEmpty(varClientType))
            {
                varClientType = "1";                
            }

            // Any value other than "1" or "2", such as "3", maps to "0".
            if (varClientType == "1")
            {
                ClientConfig.Current.ClientType = "1";
            }
            else if (varClientType == "2")
            {
                ClientConfig.Current.ClientType = "2";
            }
            else
            {
                ClientConfig.Current.ClientType = "0";
            }

            // The type is copied into GlobalConfig so the middleware reads the same value.
            GlobalConfig.Current.ClientType = ClientConfig.Current.ClientType;

            if (ClientConfig.Current.ClientType != "1") //主收银才可执行备份还原
            {
                MessageBox.Show("只有主收银模式才可使用本工具进行数据库备份还原操作！");
                return false;
            }

            //检查pgsql服务是否已经注册
            var pgSqlService = ServiceController.GetServices().Where(s => s.ServiceName.Equals(GlobalConfig.Current.PgServerName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

            // The service name is matched against GlobalConfig.PgServerName without regard to
            // case, and the first match is taken.
            if (pgSqlService == null)
            {
                MessageBox.Show("当前pgsql服务不存在，请先初始化主收银！");
                return false;
            }

            //检查服务路径是否一致
            string currentPgsqlPath = SIRegHelper.GetRegistryKey(string.Format(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\{0}", GlobalConfig.Current.PgServerName), "ImagePath", "");

            // Contains is a substring test, so any ImagePath that includes the configured bin path
            // keeps the configured paths unchanged.
            if (!currentPgsqlPath.Contains(PgConfig.Current._pgBinPath))
            {
                PLogger.Log(string.Format("检查到pgsql服务路径[{0}]与系统默认创建的服务路径[{1}]不一致自动切换到当前服务路径", currentPgsqlPath, PgConfig.Current._pgBinPath));
                // Keeps characters up to, but not including, the second double quote, so a quoted
                // ImagePath yields just the executable. For "C:\pg\bin\pg_ctl.exe" runservice -N x
                // this keeps "C:\pg\bin\pg_ctl.exe with the leading quote, which is stripped
                // below. An unquoted ImagePath ends, as Windows reads it, at the first space where
                // the characters kept so far name an existing file.
                int dbQuoteCount = 0;
                string fullPgsqlFileName = string.Empty;
                for (int i = 0; i < currentPgsqlPath.Length; i++)
                {
                    // A space can only end the scan outside quotes. For an unquoted C:\Program
                    // Files\pg\bin\pg_ctl.exe -N x, the space after "C:\Program" does not end it,
                    // since that is not an existing file, but the space after pg_ctl.exe does.
                    if (dbQuoteCount == 0 && currentPgsqlPath[i] == ' ' && System.IO.File.Exists(fullPgsqlFileName))
                    {
                        break;
                    }
                    if (currentPgsqlPath[i].ToString() == "\"")
                    {
                        dbQuoteCount += 1;
                        if (dbQuoteCount == 2)
                        {
                            break;
                        }
                    }
                    fullPgsqlFileName += currentPgsqlPath[i].ToString();
                }

                PLogger.Log(string.Format("截取到pgsql服务路径[{0}]", fullPgsqlFileName));

                fullPgsqlFileName = fullPgsqlFileName.Replace("\"", "");

                // If the scan could not separate the executable from its arguments, the result is
                // not a file and start-up stops here.
                if (!System.IO.File.Exists(fullPgsqlFileName))
                {
                    PLogger.Log(string.Format("检测到pgsql服务主文件不存在[{0}]", fullPgsqlFileName));
                    MessageBox.Show(string.Format("检测到pgsql服务主文件不存在[{0}]", fullPgsqlFileName));
                    return false;
                }
                else
                {
                    //切换到自动检测的路径
                    System.IO.FileInfo fiPgsqlBinPath = new System.IO.FileInfo(fullPgsqlFileName);
                    // For C:\pg\bin\pg_ctl.exe this gives bin C:\pg\bin, base C:\pg and data
                    // C:\pg\data, so the data folder is taken to sit under the base.
                    PgConfig.Current._pgBinPath = fiPgsqlBinPath.Directory.FullName;
                    PgConfig.Current._pgBasePath = fiPgsqlBinPath.Directory.Parent.FullName;
                    PgConfig.Current._pgDataPath = System.IO.Path.Combine(PgConfig.Current._pgBasePath, "data");
                }
            }


            IEnumerable<Type> tasks = this._typeFinder.FindClassesOfType<IStartupTask>(true);
            IList<IStartupTask> instanceOfTasks = new List<IStartupTask>();
            tasks.ToList().ForEach(t =>
            {
                // This needs a public parameterless constructor. Creation runs outside the
                // per-task try, so an exception from it is not caught here.
                IStartupTask task = Activator.CreateInstance(t) as IStartupTask;
                if (task != null)
                {
                    instanceOfTasks.Add(task);
                }
            });

            // OrderBy keeps discovery order for tasks with equal Order values.
            instanceOfTasks = instanceOfTasks.OrderBy(t => t.Order).ToList();

            foreach (var item in instanceOfTasks)
            {
                try
                {
                    Logger.Info(CodeTimer.Time(item.Description, 1, item.Execute).ToString());
                }
                catch (Exception ex)
                {
                    // The inner exception's message is shown when there is one. The first failing
                    // task ends the loop, and the false result makes Initialize exit.
                    MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message);
                    Logger.Error(ex, true);                    
                    return false;
                }
            }


            return true;
        }
    }
}
