/*
 * Starts and stops firmware downloads on up to four jigs, and holds the download routines for each
 * protocol that those jobs call. The start button hands each active jig's label, progress, port
 * and baud controls to CreateNewDownloadThread; when its caption is not STR_START, it sets the
 * jigs' stop flags instead. Jigs are numbered 1 to 4, and the SPI, ALLYSTAR and GOKE routines
 * index shared tables such as DLStatusClass.bStartDLStatus, progressBarsList and the label lists
 * with jigID - 1. The SPI and ALLYSTAR routines raise their jig's bStartDLStatus flag, start a
 * monitor that polls it about once a second and posts progress to the form with BeginInvoke, and
 * lower it in finally so the monitor ends. The fastboot routine reports progress through the
 * pdelegate callbacks that SetDelegateStruct maps to each jig.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using FBupdate;

using MyNI;
using NLog;


namespace ObnoNor
{
	public partial class MainForm : Form, IMessageFilter
    {
        private void button1_Click(object sender, EventArgs e)
        {
            // The button's caption picks the action: if it equals STR_START, downloads start; any
            // other caption stops them.
            if (startButton1.Text == Strings.STR_START)
            {
                // CheckEnvironment(0) gates the start, and when it fails nothing is cleared or
                // started.
                if (!CheckEnvironment(0))
                {
                    return;
                }

                flashPropStatusLabel.Text = string.Empty;
                plcStatusLabel.Text = string.Empty;

                // optionID gives the number of active jigs. Values 1 to 3 start that many, and any
                // other value, 0 included, falls to the last branch and starts all four. Each jig
                // gets its own controls and its number, so jig 2 uses resultMessageLabel2,
                // portCombo2 and so on.
                if (optionID == 1)
                {
                    SetText(jig1Text, string.Empty);
                    CreateNewDownloadThread(ref resultMessageLabel1, ref daProcessLabel1, ref romProcessLabel1, ref portCombo1, ref baudCombo1, 1);
                }
                else if (optionID == 2)
                {
                    SetText(jig1Text, string.Empty);
                    SetText(jig2Text, string.Empty);
                    CreateNewDownloadThread(ref resultMessageLabel1, ref daProcessLabel1, ref romProcessLabel1, ref portCombo1, ref baudCombo1, 1);
                    CreateNewDownloadThread(ref resultMessageLabel2, ref daProcessLabel2, ref romProcessLabel2, ref portCombo2, ref baudCombo2, 2);
                }
                else if (optionID == 3)
                {
                    SetText(jig1Text, string.Empty);
                    SetText(jig2Text, string.Empty);
                    SetText(jig3Text, string.Empty);
                    CreateNewDownloadThread(ref resultMessageLabel1, ref daProcessLabel1, ref romProcessLabel1, ref portCombo1, ref baudCombo1, 1);
                    CreateNewDownloadThread(ref resultMessageLabel2, ref daProcessLabel2, ref romProcessLabel2, ref portCombo2, ref baudCombo2, 2);
                    CreateNewDownloadThread(ref resultMessageLabel3, ref daProcessLabel3, ref romProcessLabel3, ref portCombo3, ref baudCombo3, 3);
                }
                else
                {
                    SetText(jig1Text, string.Empty);
                    SetText(jig2Text, string.Empty);
                    SetText(jig3Text, string.Empty);
                    SetText(jig4Text, string.Empty);

                    CreateNewDownloadThread(ref resultMessageLabel1, ref daProcessLabel1, ref romProcessLabel1, ref portCombo1, ref baudCombo1, 1);
                    CreateNewDownloadThread(ref resultMessageLabel2, ref daProcessLabel2, ref romProcessLabel2, ref portCombo2, ref baudCombo2, 2);
                    CreateNewDownloadThread(ref resultMessageLabel3, ref daProcessLabel3, ref romProcessLabel3, ref portCombo3, ref baudCombo3, 3);
                    CreateNewDownloadThread(ref resultMessageLabel4, ref daProcessLabel4, ref romProcessLabel4, ref portCombo4, ref baudCombo4, 4);
                }

                startAllButton.Enabled = false;
            }
            else
            {
                // Stopping uses the same optionID choice as starting, so any value outside 1 to 3
                // flags all four jigs. The flags are only set here, not waited on.
                if (optionID == 1)
                {
                    stopFlag1 = 9876;
                }
                else if (optionID == 2)
                {
                    stopFlag1 = 9876;
                    stopFlag2 = 9876;
                }
                else if (optionID == 3)
                {
                    stopFlag1 = 9876;
                    stopFlag2 = 9876;
                    stopFlag3 = 9876;
                }
                else
                {
                    stopFlag1 = 9876;
                    stopFlag2 = 9876;
                    stopFlag3 = 9876;
                    stopFlag4 = 9876;
                }

                // Only the caption of startAllButton is reset here; its Enabled state is left as
                // it is.
                startAllButton.Text = Strings.STR_START_ALL;
            }
        }

        #region private function
        /// <summary>
        /// download FW function.
        /// </summary>
        private int DownloadFWFunc(string pkgFilePath, string portNum, pdelegate ds, int jigID)
        {
            // jigID 1 to 4 selects fbu1 to fbu4. Any other jigID leaves FBU null, so the download
            // call throws, the exception text goes to SetText and -1 is returned. Any other
            // exception also gives -1; otherwise the library's own result is returned.
            FBupdate.FBupdate FBU = null;
            int iRetValue = -1;

            try
            {
                if (1 == jigID)
                {
                    FBU = this.fbu1;
                }
                else if (2 == jigID)
                {
                    FBU = this.fbu2;
                }
                else if (3 == jigID)
                {
                    FBU = this.fbu3;
                }
                else if (4 == jigID)
                {
                    FBU = this.fbu4;
                }

                // Waits two seconds on the calling thread, so every fastboot job begins at least
                // 2000 ms after this routine is called.
                Thread.Sleep(2000);

                // "1" is appended to portNum before it is passed, so a portNum of "P" reaches the
                // library as "P1".
                iRetValue = FBU.Fastboot_download(pkgFilePath, portNum + "1", ds);
				
            }
            catch (Exception ex)
            {
                SetText(ex.ToString());
            }

            return iRetValue;
        }

        /// <summary>
        /// Jigs 1 to 4 get DLProgressFunc1 to DLProgressFunc4, each driving only that jig's bar and
        /// percent label; any other jigID gets null.
        /// </summary>
        public pdelegate SetDelegateStruct(int jigID)
        {
            pdelegate ds = null;

            switch (jigID)
            { 
                case 1:
                    ds = new pdelegate(DLProgressFunc1);
                    break;
                case 2:
                    ds = new pdelegate(DLProgressFunc2);
                    break;
                case 3:
                    ds = new pdelegate(DLProgressFunc3);
                    break;
                case 4:
                    ds = new pdelegate(DLProgressFunc4);
                    break;
               default:
                    ds = null;
                    break;
            }
            return ds;
        }

        private int DLProgressFunc1(int rate)
        {
            // The bar and the jig's progress label are set through BeginInvoke, so the callback
            // may run on any thread. A rate outside the bar's Minimum to Maximum range makes the
            // Value setter throw inside that queued call.
            BeginInvoke(new MethodInvoker(delegate() { progressBarsList[0].Value = rate; progressBarsList[0].Invalidate(); romProcessLabel1.Text = rate.ToString() + "%"; }));
            return 0;
        }

        private int DLProgressFunc2(int rate)
        {
            // Same as DLProgressFunc1 but for bar index 1 and romProcessLabel2; like the others,
            // it returns 0 whatever the rate.
            BeginInvoke(new MethodInvoker(delegate() { progressBarsList[1].Value = rate; progressBarsList[1].Invalidate(); romProcessLabel2.Text = rate.ToString() + "%"; }));
            return 0;
        }

        private int DLProgressFunc3(int rate)
        {
            // Bar index 2 and romProcessLabel3.
            BeginInvoke(new MethodInvoker(delegate() { progressBarsList[2].Value = rate; progressBarsList[2].Invalidate(); romProcessLabel3.Text = rate.ToString() + "%"; }));
            return 0;
        }

        private int DLProgressFunc4(int rate)
        {
            // Bar index 3 and romProcessLabel4.
            BeginInvoke(new MethodInvoker(delegate() { progressBarsList[3].Value = rate; progressBarsList[3].Invalidate(); romProcessLabel4.Text = rate.ToString() + "%"; }));
            return 0;
        }

        /// <summary>
        /// Download function(SPI type and Flash Prog type)
        /// </summary>
        private int DownloadFWFunc(string FilePath, string portName, int jigID)
        {
            // Runs four stages in order: load firmware, sync and download DA, format, then
            // download. Each stage runs only if the one before it succeeded, and a failure reports
            // that stage through DisplayMessage. Only full success returns 0; every other path
            // returns 1.
            string ErrorString = "";
            try
            {
                // The flag and the download object are stored before the monitor starts, because
                // AsyncDelegateFuntion reads both. With the flag still false its loop would end at
                // once, and its reads go through BaseDownLoadClass[jigID - 1].
                DLStatusClass.bStartDLStatus[jigID - 1] = true;
                ClassL89H_DL BaseClass = new ClassL89H_DL(portName, FilePath, 0);
                DLStatusClass.BaseDownLoadClass[jigID - 1] = BaseClass;
                AsyncDelegateSelect delAsynchandle = AsyncDelegateFuntion;
                // The monitor runs through the delegate's BeginInvoke on a pool thread and is
                // never waited on; it stops when finally lowers the flag.
                delAsynchandle.BeginInvoke(jigID, null, null);
                main_regionStruct stPkgStruct = new main_regionStruct();

                if (BaseClass.LoadDownLoadFirmware(ref stPkgStruct, ref ErrorString))
                {
                    DisplayMessage(jigID, "Load firmware success!\r\n", MessageFlag.NORMAL);
                    // This modal box blocks the download thread until OK is clicked, so syncing
                    // starts only after the prompt about connecting the phone with its power off
                    // is dismissed.
                    MessageBox.Show("Please connect phone and close the power of phone" + jigID + "!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (BaseClass.SyncWithDeviceAndDownLoadDA(ref ErrorString))
                    {
                        DisplayMessage(jigID, "Sync with device success!Now start to download DA!\r\n", MessageFlag.NORMAL);
                        if (BaseClass.FormnatArgProcess(ref ErrorString))
                        {
                            DisplayMessage(jigID, "Format process success!\r\n", MessageFlag.NORMAL);
                            if (BaseClass.DownloadArgProcess(ref ErrorString))
                            {
                                DisplayMessage(jigID, "Download process success!\r\n", MessageFlag.NORMAL);
                                // Returning from here still runs finally, so the flag drops and
                                // the monitor posts its last count.
                                return 0;
                            }
                            else
                            {
                                DisplayMessage(jigID, "Download process fail!\r\n", MessageFlag.ERROR);
                            }
                        }
                        else
                        {
                            DisplayMessage(jigID, "Format process fail!\r\n", MessageFlag.ERROR);
                        }
                    }
                    else
                    {
                        DisplayMessage(jigID, "Sync with device fail! Now start to download DA!\r\n", MessageFlag.ERROR);
                    }
                }
                else
                {
                    DisplayMessage(jigID, "Load firmware fail!\r\n", MessageFlag.ERROR);
                }
            }
            catch (Exception ex)
            {
                DisplayMessage(jigID, ex.ToString(), MessageFlag.ERROR);
            }
            finally
            {
                // Runs on success, failure and exception alike, which is what ends this jig's
                // monitor loop.
                DLStatusClass.bStartDLStatus[jigID - 1] = false;
            }

            return 1;
        }

        private void AsyncDelegateFuntion(int myChannelNo)
        {
            // myChannelNo is a jig number from 1 to 4, while the tables are indexed from 0.
            int iChannelNo = myChannelNo - 1;
            // Size is shown in thousands with integer division, so 25600 bytes shows as 25; what
            // has been sent is shown beside it in the same unit.
            MethodInvoker showSent = delegate()
            {
                // Read on the UI thread when the queued call runs, so the count shown is the one
                // at that moment. The "f" format gives two decimals, so 25600 bytes sent shows as
                // 25.60.
                sentKilobytes[iChannelNo] = DLStatusClass.BaseDownLoadClass[iChannelNo].DownLoadCounter / 1000.0;
                fileReadlabels[iChannelNo].Text = sentKilobytes[iChannelNo].ToString("f") + "(" + DLStatusClass.BaseDownLoadClass[iChannelNo].m_GetDownloadFileSize / 1000 + ")(" + BPFormnatLabels[iChannelNo].Text + ")" + "(" + RepeatDLLabels[iChannelNo].Text + ")";
            };

            while (DLStatusClass.bStartDLStatus[iChannelNo])
            {
                // iDLTimes counts every poll, about one per second, including those skipped while
                // the file size is still 0.
                DLStatusClass.iDLTimes[iChannelNo]++;
                // Nothing is shown until the download object reports a nonzero file size.
                if (DLStatusClass.BaseDownLoadClass[iChannelNo].m_GetDownloadFileSize == 0)
                {
                    Thread.Sleep(990);
                    continue;
                }
                BeginInvoke(showSent);
                Thread.Sleep(990);
            }
            // Once the flag drops, the label shows all that was sent, not the last sample.
            if (DLStatusClass.BaseDownLoadClass[iChannelNo].m_GetDownloadFileSize != 0)
            {
                BeginInvoke(showSent);
            }
        }

        /// <summary>
        /// Download function(ALLYSTAR Type).
        /// </summary>
        private int DownloadFWFunc(string FilePath, string portName, int testBaud, int dlBaud, int jigID)
        {
            // dlStatus starts false, so an exception during setup or in DownLoadProcess returns 1;
            // only a true result from DownLoadProcess returns 0.
            bool dlStatus = false;
            ALLYSTARHelper allystar = new ALLYSTARHelper();
            ALLYSTARHelper.ALLYSTARStruct objectpara = new ALLYSTARHelper.ALLYSTARStruct();

            try
            {
                DLStatusClass.bStartDLStatus[jigID - 1] = true;
                objectpara.jigId = jigID;
                objectpara.dlType = dlType;
                objectpara.allystar = allystar;
                // The monitor gets its own thread with the struct as its one argument. It starts
                // before DownLoadProcess so progress is polled while that call runs on this
                // thread.
                Thread t = new Thread(new ParameterizedThreadStart(AsyncALLYSTARDelegateFuntion));
                t.IsBackground = true;  //这样使用可以在窗口关闭时小时线程，不然可能窗口关闭了还有进程残留，
                t.Start((object)objectpara);

                // DownLoadProcess takes the 0-based jig index, not jigID.
                dlStatus = allystar.DownLoadProcess(objectpara.dlType, portName, testBaud, dlBaud, FilePath, jigID - 1);
            }
            catch (Exception ex)
            {
                DisplayMessage(jigID, ex.ToString(), MessageFlag.ERROR);
            }
            finally
            {
                // Lowered before the return value is chosen, which lets the monitor leave its loop
                // and set the bar to 100.
                DLStatusClass.bStartDLStatus[jigID - 1] = false;
            }
            if (dlStatus)
            {
                return 0;
            }
            return 1;
        }

        private void AsyncALLYSTARDelegateFuntion(object objectpara)
        {
            // The monitor waits two seconds before its first check, so a download that ends within
            // that time skips the loop and goes straight to 100.
            Thread.Sleep(2000);
            ALLYSTARHelper.ALLYSTARStruct objectparaC = (ALLYSTARHelper.ALLYSTARStruct)objectpara;
            // While the flag stays up the bar follows the library's progress; it is set to 100 once
            // the flag drops, whether the download succeeded or failed.
            AllystarProgressClosure progress = new AllystarProgressClosure { allystar = objectparaC.allystar, dltype = objectparaC.dlType, iChannelNo = objectparaC.jigId - 1, form = this };
            while (DLStatusClass.bStartDLStatus[objectparaC.jigId - 1])
            {
                progress.UpdateProgress();
                Thread.Sleep(990);
            }
            // A jig index outside 0 to 3 gets no final update.
            switch (objectparaC.jigId - 1)
            {
                case 0:
                    DLProgressFunc1(100);
                    break;
                case 1:
                    DLProgressFunc2(100);
                    break;
                case 2:
                    DLProgressFunc3(100);
                    break;
                case 3:
                    DLProgressFunc4(100);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Download function(GOKE Type).
        /// </summary>
        private int DownloadFWFunc(string FilePath, string portName, int dlBaud, int jigID, RichTextBox richTextBox)
        {
            // The jig's own progress bar and label and the given RichTextBox are handed to the
            // library with the baud as text, so progress is drawn there rather than polled here.
            // ret is the result of Download, or -1 on an exception.
            int ret = -1;
            GokeDownload dl = new GokeDownload(jigID - 1);
            try
            {
                ret = dl.Download(FilePath, portName, dlBaud.ToString(), progressBarsList[jigID - 1], showLabelList[jigID - 1], richTextBox);
            }
            catch (Exception ex)
            {
                DisplayMessage(jigID, ex.ToString(), MessageFlag.ERROR);
                ret = -1;
            }
            finally
            {
                // The jig's flag is lowered in every case, though this routine does not raise it.
                DLStatusClass.bStartDLStatus[jigID - 1] = false;
            }
            return ret;
        }

        #endregion
    }
}
