using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using NLog;


namespace ObnoNor
{
    public partial class MainForm : Form, IMessageFilter
    {
        private IContainer components;

        /// <summary>
        /// The using block disposes the dialog once ShowDialog returns, because a modal form is
        /// hidden, not disposed, when it closes.
        /// </summary>
        private void 加载软件版本文件ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (LoadDLFileForm loadForm = new LoadDLFileForm())
            {
                loadForm.ShowDialog();
            }
        }

        /// <summary>
        /// 增加下载总数
        /// </summary>
        private void CountDLTotal(int id)
        {
            // Invoke blocks the calling thread until the delegate has run on the UI thread, so a
            // station worker thread waits here; the body is empty, so the id changes nothing.
            Invoke(new MethodInvoker(delegate
            {
            }));
        }

        /// <summary>
        /// 增加测试总数
        /// </summary>
        private void CountTestTotal(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
            }));
        }

        /// <summary>
        /// 增加下载失败
        /// </summary>
        private void CountDLFail(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
            }));
        }

        /// <summary>
        /// 增加测试失败
        /// </summary>
        private void CountTestFail(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
            }));
        }

        /// <summary>
        /// 统计下载失败率
        /// </summary>
        private void CountDLRate(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
            }));
        }

        /// <summary>
        /// 统计测试失败率
        /// </summary>
        private void CountTestRate(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
            }));
        }

        /// <summary>
        /// components is disposed only when disposing is true; on the finalizer path managed
        /// objects may already be finalized.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call must run on both paths so the window handle is released.
            base.Dispose(disposing);
        }
    }
}
