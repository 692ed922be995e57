/*
 * Integration tests that run the private startup routine through reflection against a prepared
 * registry and PostgreSQL server. They then check the shared settings it fills in, the log line,
 * the lookup of the bin folder from the service path, and backup and restore against real data.
 * All tests share the static Current instances and the one settings file in the program folder, so
 * anything one test writes there is visible to the others.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using EVMETOR.Core;
using EVMETOR.Middleware;
using EVMETOR.PGSQLServer;
using Microsoft.Win32;
using Xunit;

namespace EVMETOR.PGDataTool.Tests
{
    /// <summary>
    /// Runs against the registry keys, database and server that stubs/pos-setup.sh sets up.
    /// </summary>
    public class StartupAndBackupTests
    {
        /// <summary>
        /// PgSqlPort in this content is 6000, yet the first test expects 5432 after startup.
        /// </summary>
        private const string Settings = "<ClientConfig><ClientType>1</ClientType><MainPosIp>localhost</MainPosIp><PgSqlPort>6000</PgSqlPort></ClientConfig>";

        private static bool RunStartupTask()
        {
            // The settings file is rewritten before every run, so each run starts from the same
            // content even after another test deleted it.
            File.WriteAllText(ClientConfig.Current.Enviroument.ConfigFile, Settings);
            // RunStartupTask is a private instance method, so it is looked up with NonPublic and
            // Instance and invoked on a new POSInitialization. Its result is cast to bool.
            MethodInfo run = typeof(POSInitialization).GetMethod("RunStartupTask", BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)run.Invoke(new POSInitialization(), null);
        }

        private static string Psql(string sql)
        {
            // -t and -A print bare rows without alignment, so a count comes back as just its
            // digits once trimmed. The SQL is wrapped in double quotes without escaping, so it
            // must not contain double quotes itself.
            ProcessStartInfo startInfo = new ProcessStartInfo("psql", "-h localhost -U issfoodv6 -d isscyms3_branch -tAc \"" + sql + "\"");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.EnvironmentVariables["PGPASSWORD"] = "YOUR_DB_PASSWORD";
            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        [Fact]
        public void Startup_RunsTasksWithSettingsFromFile()
        {
            Assert.True(RunStartupTask());

            Assert.Equal("localhost", ClientConfig.Current.MainPosIp);
            Assert.Equal(5432, ClientConfig.Current.PgSqlPort);
            Assert.StartsWith("PORT=5432;server=localhost;", GlobalConfig.Current.PGSQLConnectionStrings);
            Assert.Equal(GlobalConfig.Current.PGSQLConnectionStrings, PgConfig.Current.PGSQLConnectionStrings);
            // The registered service runs the machine's pg_ctl, so the bin folder switched to it.
            Assert.True(File.Exists(Path.Combine(PgConfig.Current._pgBinPath, "pg_ctl")));
            // Startup writes a timed line for the environment check with a count of 1.
            Assert.Contains("程序运行环境检查 执行1次", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PGDataTool.log")));

            // An unquoted service path with arguments still yields the executable's folder.
            string bin = PgConfig.Current._pgBinPath;
            // CreateSubKey opens the service key and creates it if needed. The old ImagePath is
            // kept so that finally can put it back.
            RegistryKey service = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\services\pgsql");
            object imagePath = service.GetValue("ImagePath");
            service.SetValue("ImagePath", Path.Combine(bin, "pg_ctl") + " runservice -N pgsql");
            // A bin path that does not exist proves that the second run works the folder out again
            // from ImagePath.
            PgConfig.Current._pgBinPath = "/nonexistent";
            try
            {
                Assert.True(RunStartupTask());
                Assert.Equal(bin, PgConfig.Current._pgBinPath);
            }
            finally
            {
                service.SetValue("ImagePath", imagePath);
            }
        }

        [Fact]
        public void Startup_WithoutSettingsFile_IsRefused()
        {
            // File.Delete does not throw when the file is already gone, so this works in any test
            // order.
            File.Delete(ClientConfig.Current.Enviroument.ConfigFile);

            // Assert.Throws requires exactly Exception here, so a derived exception type would
            // fail the test.
            Exception ex = Assert.Throws<Exception>(() => new EnviroumentCheckTask().Execute());
            Assert.Equal("当前客户端未注册，不需要备份还原！", ex.Message);
        }

        [Fact]
        public void Restore_BringsBackDataOfBackup()
        {
            Assert.True(RunStartupTask());
            Psql("DROP TABLE IF EXISTS backup_test; CREATE TABLE backup_test AS SELECT 1 AS v;");
            // GetTempFileName creates an empty file, and pg_dump then writes the archive over it.
            string file = Path.GetTempFileName();

            FrmMain.Backup(file);
            // Emptying the table between backup and restore means a count of 1 can only come from
            // restore rebuilding the table out of the archive.
            Psql("DELETE FROM backup_test");
            FrmMain.Restore(file);

            Assert.Equal("1", Psql("SELECT count(*) FROM backup_test"));
        }

        [Fact]
        public void Restore_OfNoBackup_ThrowsWithPgRestoreError()
        {
            Assert.True(RunStartupTask());
            string file = Path.GetTempFileName();
            // Plain text is not an archive, so pg_restore exits with a nonzero code, and RunPgTool
            // puts its error output into the exception message.
            File.WriteAllText(file, "no backup");

            Exception ex = Assert.Throws<Exception>(() => FrmMain.Restore(file));
            Assert.Contains("pg_restore: error", ex.Message);
        }
    }
}
