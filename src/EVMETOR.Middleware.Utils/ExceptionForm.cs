/*
 * A centred window that shows a message and then the exception text in a read-only, scrollable box
 * that fills the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVMETOR.Middleware.Utils
{
    /// <summary>
    /// 显示异常信息及详细内容
    /// </summary>
    public class ExceptionForm : Form
    {
        public ExceptionForm(string message, Exception ex)
        {
            Text = "程序异常";
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                Dock = DockStyle.Fill,
                Text = message + Environment.NewLine + Environment.NewLine + ex
            });
        }
    }
}
