using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using FBupdate;
using NLog;
#if MyVersion
using MyNI;
#endif

namespace ObnoNor
{
    public partial class MainForm : Form, System.Windows.Forms.IMessageFilter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void daFilePathText_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "固件文件|*.bin";
                openFileDialog.FilterIndex = 1;
                openFileDialog.Multiselect = false;
                openFileDialog.RestoreDirectory = true;

                if (DialogResult.OK == openFileDialog.ShowDialog())
                {
                    daFilePathText.Text = openFileDialog.FileName;
                    CommonFunction.UpdateAppConfig("daFile", openFileDialog.FileName, parasConfigFilePath);
                }
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void romFilePathText_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "固件文件|*.bin";
                openFileDialog.FilterIndex = 1;
                openFileDialog.Multiselect = false;
                openFileDialog.RestoreDirectory = true;

                if (DialogResult.OK == openFileDialog.ShowDialog())
                {
                    romFilePathText.Text = openFileDialog.FileName;
                    CommonFunction.UpdateAppConfig("romFile", openFileDialog.FileName, parasConfigFilePath);
                }
            }

            GC.Collect();
        }

        /// <summary>
        /// 读取本机串口，并依据配置情况加载默认串口配置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadSerialPort()
        {
            string[] Spts = SerialPort.GetPortNames();
            int SptNums = Spts.Length;

            if (SptNums > 0)
            {
                portCombo1.Items.AddRange(Spts);
                portCombo2.Items.AddRange(Spts);
                portCombo3.Items.AddRange(Spts);
                portCombo4.Items.AddRange(Spts);

                var lastPort1 = CommonFunction.GetAppConfig("SerialPort_1", parasConfigFilePath);

                //若默认配置的串口在当前电脑中存在，则载入
                if (Spts.Contains(lastPort1)) 
                {
                    portCombo1.Text = lastPort1;
                }
                //否则，选择第一个串口
                else
                {
                    portCombo1.SelectedIndex = 0;
                }

                var lastPort2 = CommonFunction.GetAppConfig("SerialPort_2", parasConfigFilePath);

                if (Spts.Contains(lastPort2))
                {
                    portCombo2.Text = lastPort2;
                }
                else
                {
                    portCombo2.SelectedIndex = 0;
                }

                var lastPort3 = CommonFunction.GetAppConfig("SerialPort_3", parasConfigFilePath);

                if (Spts.Contains(lastPort3))
                {
                    portCombo3.Text = lastPort3;
                }
                else
                {
                    portCombo3.SelectedIndex = 0;
                }

                var lastPort4 = CommonFunction.GetAppConfig("SerialPort_4", parasConfigFilePath);

                if (Spts.Contains(lastPort4))
                {
                    portCombo4.Text = lastPort4;
                }
                else
                {
                    portCombo4.SelectedIndex = 0;
                }
            }
            else
            {
                portCombo1.Items.Clear();
                portCombo2.Items.Clear();
                portCombo3.Items.Clear();
                portCombo4.Items.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckEnvironment(int jigID = 0)
        {
            if (1 == testOptionID || 3 == testOptionID)
            {
                string daFilePath = daFilePathText.Text;
                string romFilePath = romFilePathText.Text;

                // Only the platforms that show the DA row take a DA file.
                if (daFilePath == string.Empty && daFilePathText.Visible)
                {
                    MessageBox.Show("DA文件路径为空!", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return false;
                }

                if (romFilePath == string.Empty)
                {
                    MessageBox.Show("固件文件路径为空!", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return false;
                }
            }

            if (!plcMode.Equals(MyEnum.PLCMode.Manual) && moNumber == string.Empty)
            {
                MessageBox.Show("工单号为空,无法进入自动测试", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }

            if (gpsPlatform == MyEnum.GPSPlatform.UDF)
            {
                MessageBox.Show("未选择GPS平台!");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 返回串口名称中的串口号
        /// </summary>
        /// <param name="portName">系统识别的串口名称</param>
        /// <returns>串口号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FilterPortNum(string portName)
        {
            int portNum = 0;

            Match match = Regex.Match(portName, @"\d+");
            if (match.Success)
            {
                portNum = int.Parse(match.Value);
            }

            return portNum;
        }

        /// <summary>
        /// 获取菜单关键子项对应的波特率
        /// </summary>
        /// <param name="baudID">菜单关键子项ID</param>
        /// <returns>枚举类型的波特率UART_baudRate</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private UART_BAUDRATE ConvertBaudrate(int baudID)
        {
            return (UART_BAUDRATE)Enum.Parse(typeof(UART_BAUDRATE), (baudID + 1).ToString(), true);
        }

        /// <summary>
        /// 保存当前使用的GPSPlatform的关键串口
        /// </summary>
        /// <param name="key">关键串口名称</param>
        /// <param name="value">串口号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SavePortConfig(string key, String value)
        {
            //写入当前配置文件
            CommonFunction.UpdateAppConfig(key, value, parasConfigFilePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void statusTimer_Tick(object sender, EventArgs e)
        {
            //定时器定时更新状态display
            nowTimerStatusLabel.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            if (1 == optionID)
            {
                if (this.startButton1.Text == Strings.STR_START)
                {
                    this.startAllButton.Enabled = true;
                }
                else
                {
                    this.startAllButton.Enabled = false;
                }
            }
            else if (2 == optionID)
            {
                if (this.startButton1.Text == Strings.STR_START)
                {
                    if (this.startButton2.Text == Strings.STR_START)
                    {
                        this.startAllButton.Enabled = true;
                    }                                    
                    else
                    {
                        this.startAllButton.Enabled = false;
                    }
                }
                else
                {
                    this.startAllButton.Enabled = false;
                }
            }
            else if (3 == optionID)
            {
                if (this.startButton1.Text == Strings.STR_START
                    && this.startButton2.Text == Strings.STR_START
                    && this.startButton3.Text == Strings.STR_START)
                {
                    this.startAllButton.Enabled = true;
                }
                else
                {
                    this.startAllButton.Enabled = false;
                }
            }
            else
            {
                if (this.startButton1.Text == Strings.STR_START
                    && this.startButton2.Text == Strings.STR_START
                    && this.startButton3.Text == Strings.STR_START
                    && this.startButton4.Text == Strings.STR_START)
                {
                    this.startAllButton.Enabled = true;
                }
                else
                {
                    this.startAllButton.Enabled = false;
                }
            }            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void 关于ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (AboutForm aboutForm = new AboutForm())
            {
                aboutForm.ShowDialog();
            }
        }
    }
}
