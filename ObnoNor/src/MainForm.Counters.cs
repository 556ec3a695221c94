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
                if (loadForm.ShowDialog() == DialogResult.OK)
                {
                    LoadFile();
                }
            }
        }

        /// <summary>
        /// 增加下载总数
        /// </summary>
        private void CountDLTotal(int id)
        {
            // Invoke blocks the calling thread until the delegate has run on the UI thread, so a
            // station worker thread waits here until the jig's counter and its label are updated.
            Invoke(new MethodInvoker(delegate
            {
                Increase(id, ref dlTotalCount1, ref dlTotalCount2, ref dlTotalCount3, ref dlTotalCount4, new[] { dlTotalLabel1, dlTotalLabel2, dlTotalLabel3, dlTotalLabel4 });
            }));
        }

        /// <summary>
        /// 增加测试总数
        /// </summary>
        private void CountTestTotal(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
                Increase(id, ref testTotalCount1, ref testTotalCount2, ref testTotalCount3, ref testTotalCount4, new[] { testTotalLabel1, testTotalLabel2, testTotalLabel3, testTotalLabel4 });
            }));
        }

        /// <summary>
        /// 增加下载失败
        /// </summary>
        private void CountDLFail(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
                Increase(id, ref dlFailCount1, ref dlFailCount2, ref dlFailCount3, ref dlFailCount4, new[] { dlFailLabel1, dlFailLabel2, dlFailLabel3, dlFailLabel4 });
            }));
        }

        /// <summary>
        /// 增加测试失败
        /// </summary>
        private void CountTestFail(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
                Increase(id, ref testFailCount1, ref testFailCount2, ref testFailCount3, ref testFailCount4, new[] { testFailLabel1, testFailLabel2, testFailLabel3, testFailLabel4 });
            }));
        }

        /// <summary>
        /// 统计下载失败率
        /// Shows the jig's pass rate: the share of its downloads that did not fail.
        /// </summary>
        private void CountDLRate(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
                ShowRate(id, new[] { dlTotalCount1, dlTotalCount2, dlTotalCount3, dlTotalCount4 }, new[] { dlFailCount1, dlFailCount2, dlFailCount3, dlFailCount4 },
                    new[] { dlPassRateLabel1, dlPassRateLabel2, dlPassRateLabel3, dlPassRateLabel4 });
            }));
        }

        /// <summary>
        /// 统计测试失败率
        /// </summary>
        private void CountTestRate(int id)
        {
            Invoke(new MethodInvoker(delegate
            {
                ShowRate(id, new[] { testTotalCount1, testTotalCount2, testTotalCount3, testTotalCount4 }, new[] { testFailCount1, testFailCount2, testFailCount3, testFailCount4 },
                    new[] { testPassRateLabel1, testPassRateLabel2, testPassRateLabel3, testPassRateLabel4 });
            }));
        }

        /// <summary>
        /// Adds one to the counter of jig id (1 to 4) and shows it in the jig's label; any other id
        /// changes nothing.
        /// </summary>
        private static void Increase(int id, ref int count1, ref int count2, ref int count3, ref int count4, Label[] labels)
        {
            int count = id == 1 ? ++count1 : id == 2 ? ++count2 : id == 3 ? ++count3 : id == 4 ? ++count4 : 0;
            if (id >= 1 && id <= 4)
            {
                labels[id - 1].Text = count.ToString();
            }
        }

        private static void ShowRate(int id, int[] totals, int[] fails, Label[] labels)
        {
            if (id >= 1 && id <= 4 && totals[id - 1] > 0)
            {
                labels[id - 1].Text = ((totals[id - 1] - fails[id - 1]) * 100.0 / totals[id - 1]).ToString("0.0") + "%";
            }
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
