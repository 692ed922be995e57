/*
 * Shows a small window with two buttons that back up and restore the PostgreSQL database. They do
 * this by running pg_dump and pg_restore from PgConfig.Current._pgBinPath. Each button opens a
 * file dialog, runs its job on the chosen path and then reports success. RunPgTool takes the host,
 * port, user, database and password from PgConfig.Current.PGSQLConnectionStrings, so that string
 * must be set before either job runs. Backup and Restore are public and static, so they can be
 * called without the window. Failures come out as exceptions that carry the tool's error output.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using EVMETOR.PGSQLServer;

namespace EVMETOR.PGDataTool
{
    /// <summary>
    /// 主窗口：备份、还原数据库
    /// </summary>
    public class FrmMain : Form
    {
        public FrmMain()
        {
            Text = "数据库备份还原工具";
            ClientSize = new Size(320, 100);
            StartPosition = FormStartPosition.CenterScreen;
            Button btnBackup = new Button { Text = "备份数据库", Location = new Point(30, 30), Size = new Size(110, 40) };
            Button btnRestore = new Button { Text = "还原数据库", Location = new Point(180, 30), Size = new Size(110, 40) };
            // Each click creates a new dialog, and PickFile disposes of it.
            btnBackup.Click += (s, e) => PickFile(new SaveFileDialog(), Backup, "备份成功！");
            btnRestore.Click += (s, e) => PickFile(new OpenFileDialog(), Restore, "还原成功！");
            Controls.Add(btnBackup);
            Controls.Add(btnRestore);
        }

        /// <summary>
        /// 以自定义格式备份数据库到文件
        /// </summary>
        public static void Backup(string file)
        {
            // -F c writes the custom archive format that pg_restore reads. The file path is quoted
            // so that paths containing spaces still work.
            RunPgTool("pg_dump", string.Format("-F c -f \"{0}\"", file));
        }

        /// <summary>
        /// 从备份文件还原数据库，先删除已有对象
        /// </summary>
        public static void Restore(string file)
        {
            // --if-exists stops --clean from failing on objects that are not in the database yet.
            RunPgTool("pg_restore", string.Format("--clean --if-exists \"{0}\"", file));
        }

        private void PickFile(FileDialog dialog, Action<string> job, string successMessage)
        {
            using (dialog)
            {
                dialog.Filter = "备份文件(*.backup)|*.backup|所有文件(*.*)|*.*";
                // Cancelling skips the job and shows no message. An exception thrown by the job
                // leaves the handler before the success message appears.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    job(dialog.FileName);
                    MessageBox.Show(successMessage);
                }
            }
        }

        /// <summary>
        /// 用当前pgsql目录下的工具按连接字符串连接数据库执行，失败时抛出其错误输出
        /// </summary>
        private static void RunPgTool(string tool, string arguments)
        {
            // The string is parsed into keys, and server, port, uid, database and pwd are read
            // from it. The indexer throws if any of them is absent.
            DbConnectionStringBuilder connection = new DbConnectionStringBuilder { ConnectionString = PgConfig.Current.PGSQLConnectionStrings };
            // -w stops the tool from prompting for a password, so it relies on PGPASSWORD.
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(PgConfig.Current._pgBinPath, tool),
                string.Format("-w -h {0} -p {1} -U {2} -d {3} {4}", connection["server"], connection["port"], connection["uid"], connection["database"], arguments));
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardError = true;
            // The password goes to the child process through its environment and stays off the
            // command line.
            startInfo.EnvironmentVariables["PGPASSWORD"] = connection["pwd"].ToString();
            using (Process process = Process.Start(startInfo))
            {
                // Standard error is read to the end before WaitForExit. Waiting first could block
                // if the tool filled the pipe.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Exception(string.Format("{0}执行失败：{1}", tool, error));
                }
            }
        }
    }
}
