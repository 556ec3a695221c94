/*
 * Drives the start-options dialog and the per-slot download controls of the main form. Accepting
 * the dialog copies its settings into form fields and then reconfigures the labels, baud combos
 * and progress bars for the chosen GPS platform. It finishes with LoadStartOption. Clicking a port
 * combo refills it from MyNI.LinkItEntry.GetPorts. Each start button toggles: while a download
 * runs, a click sets the slot's stop flag, waits a second and aborts the slot's thread if it is
 * still alive; otherwise CheckEnvironment gates a call that hands that slot's controls to
 * CreateNewDownloadThread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Media;
using MyNI;

using NLog;

namespace ObnoNor
{
    public partial class MainForm : Form, IMessageFilter
    {
        #region 启动选项

        /// <summary>
        /// Only DialogResult.OK changes anything; cancelling leaves every field and control as it
        /// was. Fields are copied from the dialog before the controls are updated, so
        /// LoadStartOption and later downloads see the new values.
        /// </summary>
        private void 启动选项ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // All reads from the dialog happen inside this block, before the using statement
            // disposes it.
            using (StartOptionsForm form = new StartOptionsForm())
            {
                form.StartPosition = FormStartPosition.CenterParent;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    optionID = form.startOptionID;
                    gpsPlatform = form.GpsPlatForm;
                    dlType = form.DLType;
                    // The module the dialog's OK accepted; OK needs one chosen.
                    model = form.Model;
                    this.typeLabel.Text = model;
                    // Only a value of 1 shows the traditional label; any other dlType, including
                    // 0, shows the new type.
                    if (dlType == 1)
                    {
                        this.ocLabel.Text = Strings.STR_DL_TYPE_TRADITIONAL;
                    }
                    else
                    {
                        this.ocLabel.Text = Strings.STR_DL_TYPE_NEW;
                    }

                    // Every branch sets the same controls: DA path visibility, firmware label, one
                    // shared index on all four baud combos, and the progress maxima. For example,
                    // UC6226 uses index 3, MT3335 index 0, and ALLYSTAR, GOKE and the fallback use
                    // index 1.
                    if (gpsPlatform == MyEnum.GPSPlatform.UC6226)
                    {
                        this.label3.Visible = false;
                        this.daFilePathText.Visible = false;
                        this.label4.Text = Strings.STR_FIRMWARE_UC6226;
                        baudCombo1.SelectedIndex = 3;
                        // Disabling the combo locks the preset index, so the user cannot pick
                        // another baud for this platform.
                        baudCombo1.Enabled = false;
                        this.progressBar1.Maximum = 100;
                        baudCombo2.SelectedIndex = 3;
                        baudCombo2.Enabled = false;
                        this.progressBar2.Maximum = 100;
                        baudCombo3.SelectedIndex = 3;
                        baudCombo3.Enabled = false;
                        this.progressBar3.Maximum = 100;
                        baudCombo4.SelectedIndex = 3;
                        baudCombo4.Enabled = false;
                        this.progressBar4.Maximum = 100;
                    }
                    else if (gpsPlatform == MyEnum.GPSPlatform.MT3335)
                    {
                        this.label3.Visible = false;
                        this.daFilePathText.Visible = false;
                        this.label4.Text = Strings.STR_FIRMWARE_MT3335;
                        baudCombo1.SelectedIndex = 0;
                        baudCombo1.Enabled = false;
                        this.progressBar1.Maximum = 100;
                        baudCombo2.SelectedIndex = 0;
                        baudCombo2.Enabled = false;
                        this.progressBar2.Maximum = 100;
                        baudCombo3.SelectedIndex = 0;
                        baudCombo3.Enabled = false;
                        this.progressBar3.Maximum = 100;
                        baudCombo4.SelectedIndex = 0;
                        baudCombo4.Enabled = false;
                        this.progressBar4.Maximum = 100;
                    }
                    else if (gpsPlatform == MyEnum.GPSPlatform.ALLYSTAR)
                    {
                        this.label3.Visible = false;
                        this.daFilePathText.Visible = false;
                        this.label4.Text = Strings.STR_FIRMWARE_ALLYSTAR;
                        baudCombo1.SelectedIndex = 1;
                        baudCombo1.Enabled = false;
                        this.progressBar1.Maximum = 100;
                        baudCombo2.SelectedIndex = 1;
                        baudCombo2.Enabled = false;
                        this.progressBar2.Maximum = 100;
                        baudCombo3.SelectedIndex = 1;
                        baudCombo3.Enabled = false;
                        this.progressBar3.Maximum = 100;
                        baudCombo4.SelectedIndex = 1;
                        baudCombo4.Enabled = false;
                        this.progressBar4.Maximum = 100;
                        // ALLYSTAR is the only branch that also calls InitGPS. The call runs on a
                        // new helper instance that is not kept.
                        new ALLYSTARHelper().InitGPS();
                    }
                    else if (gpsPlatform == MyEnum.GPSPlatform.GOKE)
                    {
                        this.label3.Visible = false;
                        this.daFilePathText.Visible = false;
                        this.label4.Text = Strings.STR_FIRMWARE_GOKE;
                        baudCombo1.SelectedIndex = 1;
                        // Unlike the three platforms above, GOKE leaves the baud combos enabled,
                        // so index 1 is only a default here.
                        baudCombo1.Enabled = true;
                        this.progressBar1.Maximum = 100;
                        baudCombo2.SelectedIndex = 1;
                        baudCombo2.Enabled = true;
                        this.progressBar2.Maximum = 100;
                        baudCombo3.SelectedIndex = 1;
                        baudCombo3.Enabled = true;
                        this.progressBar3.Maximum = 100;
                        baudCombo4.SelectedIndex = 1;
                        baudCombo4.Enabled = true;
                        this.progressBar4.Maximum = 100;
                    }
                    else
                    {
                        // Any platform not matched above lands here. It is the only case that
                        // shows the DA file path and sets the progress maximum to 300 instead of
                        // 100.
                        this.label3.Visible = true;
                        this.daFilePathText.Visible = true;
                        this.label4.Text = Strings.STR_FIRMWARE_ROM;
                        baudCombo1.SelectedIndex = 1;
                        baudCombo1.Enabled = true;
                        this.progressBar1.Maximum = 300;
                        baudCombo2.SelectedIndex = 1;
                        baudCombo2.Enabled = true;
                        this.progressBar2.Maximum = 300;
                        baudCombo3.SelectedIndex = 1;
                        baudCombo3.Enabled = true;
                        this.progressBar3.Maximum = 300;
                        baudCombo4.SelectedIndex = 1;
                        baudCombo4.Enabled = true;
                        this.progressBar4.Maximum = 300;
                    }
                    // Runs after the controls are set. It receives the dialog's ID, which is the
                    // value just stored in optionID.
                    LoadStartOption(form.startOptionID);
                }
            }
        }
        #endregion

        #region 端口1
        /// <summary>
        /// Ports are listed again on every click, and clearing first keeps entries from piling up
        /// over repeated clicks. With no ports the list stays empty and nothing is selected,
        /// because setting SelectedIndex to 0 on an empty ComboBox throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void portCombo1_Click(object sender, EventArgs e)
        {
            string[] ports = MyNI.LinkItEntry.GetPorts();
            portCombo1.Items.Clear();
            portCombo1.Items.AddRange(ports);
            if (ports.Length > 0)
            {
                portCombo1.SelectedIndex = 0;
            }
        }
        #endregion

        #region 端口2
        /// <summary>
        /// Same refresh as slot 1, applied to portCombo2.
        /// </summary>
        private void portCombo2_Click(object sender, EventArgs e)
        {
            string[] ports = MyNI.LinkItEntry.GetPorts();
            portCombo2.Items.Clear();
            portCombo2.Items.AddRange(ports);
            if (ports.Length > 0)
            {
                portCombo2.SelectedIndex = 0;
            }
        }
        #endregion

        #region 端口3
        /// <summary>
        /// Same refresh as slot 1, applied to portCombo3.
        /// </summary>
        private void portCombo3_Click(object sender, EventArgs e)
        {
            string[] ports = MyNI.LinkItEntry.GetPorts();
            portCombo3.Items.Clear();
            portCombo3.Items.AddRange(ports);
            if (ports.Length > 0)
            {
                portCombo3.SelectedIndex = 0;
            }
        }
        #endregion

        #region 端口4
        /// <summary>
        /// Same refresh as slot 1, applied to portCombo4.
        /// </summary>
        private void portCombo4_Click(object sender, EventArgs e)
        {
            string[] ports = MyNI.LinkItEntry.GetPorts();
            portCombo4.Items.Clear();
            portCombo4.Items.AddRange(ports);
            if (ports.Length > 0)
            {
                portCombo4.SelectedIndex = 0;
            }
        }
        #endregion
        /// <summary>
        /// The caption decides the mode. Any caption other than STR_START means a download is
        /// running on th1, and the click stops it.
        /// </summary>
        private void startButton1_Click(object sender, EventArgs e)
        {

            if (this.startButton1.Text != Strings.STR_START)
            {
                // The flag is written before the wait, so the download thread has the full second
                // to see it.
                stopFlag1 = 9876;
                // This sleep runs on the UI thread, so the form does not respond for that second.
                Thread.Sleep(1000);
                // If th1 has already ended, the method returns here and does not reset the
                // caption.
                if (!this.th1.IsAlive)
                {
                    return;
                }
                this.th1.Abort();
                this.startButton1.Text = Strings.STR_START;
            }
            else
            {
                // Nothing is cleared or started unless CheckEnvironment(1) returns true.
                if (!CheckEnvironment(1))
                {
                    return;
                }
                this.StartButton1Func();
            }
        }
        /// <summary>
        /// Only slot 1 also clears the flash and PLC status labels; slots 2 and 3 clear only their
        /// own jig text.
        /// </summary>
        private void StartButton1Func()
        {
            this.flashPropStatusLabel.Text = string.Empty;
            this.plcStatusLabel.Text = string.Empty;
            this.jig1Text.Text = "";
            // The slot's labels, port combo and baud combo are passed by ref together with slot
            // number 1, so the new thread works on this slot's controls.
            this.CreateNewDownloadThread(ref resultMessageLabel1, ref daProcessLabel1, ref romProcessLabel1, ref portCombo1, ref baudCombo1, 1);
        }
        /// <summary>
        /// Same toggle as startButton1, using stopFlag2, th2 and CheckEnvironment(2).
        /// </summary>
        private void startButton2_Click(object sender, EventArgs e)
        {
            if (this.startButton2.Text != Strings.STR_START)
            {
                stopFlag2 = 9876;
                // As in slot 1, the UI thread blocks for one second before th2 is checked.
                Thread.Sleep(1000);
                if (!this.th2.IsAlive)
                {
                    return;
                }
                this.th2.Abort();
                this.startButton2.Text = Strings.STR_START;
            }
            else
            {
                if (!CheckEnvironment(2))
                {
                    return;
                }
                this.StartButton2Func();
            }
        }
        /// <summary>
        /// Clears only jig2Text before starting, then passes slot 2's controls and the number 2.
        /// </summary>
        private void StartButton2Func()
        {
            this.jig2Text.Text = "";
            this.CreateNewDownloadThread(ref resultMessageLabel2, ref daProcessLabel2, ref romProcessLabel2, ref portCombo2, ref baudCombo2, 2);
        }
        /// <summary>
        /// Same toggle as the first two buttons, using stopFlag3, th3 and CheckEnvironment(3).
        /// </summary>
        private void startButton3_Click(object sender, EventArgs e)
        {
            if (this.startButton3.Text != Strings.STR_START)
            {
                stopFlag3 = 9876;
                Thread.Sleep(1000);
                if (!this.th3.IsAlive)
                {
                    return;
                }
                this.th3.Abort();
                this.startButton3.Text = Strings.STR_START;
            }
            else
            {
                if (!CheckEnvironment(3))
                {
                    return;
                }
                StartButton3Func();
            }
        }
        /// <summary>
        /// Clears jig3Text, then starts a download with slot 3's controls and the number 3.
        /// </summary>
        private void StartButton3Func()
        {
            this.jig3Text.Text = "";
            this.CreateNewDownloadThread(ref resultMessageLabel3, ref daProcessLabel3, ref romProcessLabel3, ref portCombo3, ref baudCombo3, 3);
        }        
    }
}
