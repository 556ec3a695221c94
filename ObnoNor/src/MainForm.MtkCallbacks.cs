/*
 * Supplies the MTKHelper download library with per-jig callback sets and turns its progress events
 * into status text and progress displays on this form. SetDelegateStructMTK picks, by jig number 1
 * to 4, one of four parallel groups of nine handlers and wraps them in a DelegateStruct for the
 * caller. While a download runs, the boot-stage and flash-download handlers move onto the UI
 * thread with Invoke and write a message through Update1. For progress events, they also hand the
 * byte counts to a jig-specific progress helper. The baud rate, BROM-stage and flash-format
 * handlers do nothing, as do the before-process handlers of jigs 2 to 4, and every handler returns
 * 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace ObnoNor
{
    public partial class MainForm : Form, IMessageFilter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateStruct SetDelegateStructMTK(int jigID)
        {
            // A new DelegateStruct is built on every call, so each call yields fresh delegate
            // instances that nothing in this class holds on to. If the caller passes them to
            // unmanaged code, it must keep the returned value referenced for as long as that code
            // may call back.
            DelegateStruct dS = new DelegateStruct();
            // Each case binds the same nine slots to the handler family with the matching suffix:
            // none for jig 1, then 2, 3 and 4. Adding a jig means writing another full set of nine
            // handlers and adding a case here.
            switch (jigID)
            {
                // Jig 1 is the only set whose before-process handler shows anything: it announces
                // that the bootloader was detected.
                case 1:
                    {
                        dS.bromWriteBufInitDelegate = new MTKHelper.CALLBACK_BROM_WRITE_BUF_INIT(BromWriteBufInitFunc);
                        dS.bromWriteBufDelegate = new MTKHelper.CALLBACK_BROM_WRITE_BUF(BromWriteBufFunc);
                        dS.beforeProcessDelegate = new MTKHelper.CALLBACK_BEFORE_PROCESS(BeforeProcessFunc);
                        dS.setHighSpeedDelegate = new MTKHelper.CALLBACK_SET_HIGHSPEED_BAUDRATE(SetHighSpeedBaudrateFunc);
                        dS.inBromStageDelegate = new MTKHelper.CALLBACK_IN_BROM_STAGE(InBromStageFunc);
                        dS.flashDownloadInitDelegate = new MTKHelper.CALLBACK_FLASH_DOWNLOAD_INIT(FlashDownloadInitFunc);
                        dS.flashDownloadDelegate = new MTKHelper.CALLBACK_FLASH_DOWNLOAD(FlashDownloadFunc);
                        dS.flashFormatInitDelegate = new MTKHelper.CALLBACK_FLASH_FORMAT_INIT(FlashFormatInitFunc);
                        dS.flashFormatDelegate = new MTKHelper.CALLBACK_FLASH_FORMAT(FlashFormatFunc);
                        break;
                    }
                case 2:
                    {
                        dS.bromWriteBufInitDelegate = new MTKHelper.CALLBACK_BROM_WRITE_BUF_INIT(BromWriteBufInitFunc2);
                        dS.bromWriteBufDelegate = new MTKHelper.CALLBACK_BROM_WRITE_BUF(BromWriteBufFunc2);
                        dS.beforeProcessDelegate = new MTKHelper.CALLBACK_BEFORE_PROCESS(BeforeProcessFunc2);
                        dS.setHighSpeedDelegate = new MTKHelper.CALLBACK_SET_HIGHSPEED_BAUDRATE(SetHighSpeedBaudrateFunc2);
                        dS.inBromStageDelegate = new MTKHelper.CALLBACK_IN_BROM_STAGE(InBromStageFunc2);
                        dS.flashDownloadInitDelegate = new MTKHelper.CALLBACK_FLASH_DOWNLOAD_INIT(FlashDownloadInitFunc2);
                        dS.flashDownloadDelegate = new MTKHelper.CALLBACK_FLASH_DOWNLOAD(FlashDownloadFunc2);
                        dS.flashFormatInitDelegate = new MTKHelper.CALLBACK_FLASH_FORMAT_INIT(FlashFormatInitFunc2);
                        dS.flashFormatDelegate = new MTKHelper.CALLBACK_FLASH_FORMAT(FlashFormatFunc2);
                        break;
                    }
                case 3:
                    {
                        dS.bromWriteBufInitDelegate = new MTKHelper.CALLBACK_BROM_WRITE_BUF_INIT(BromWriteBufInitFunc3);
                        dS.bromWriteBufDelegate = new MTKHelper.CALLBACK_BROM_WRITE_BUF(BromWriteBufFunc3);
                        dS.beforeProcessDelegate = new MTKHelper.CALLBACK_BEFORE_PROCESS(BeforeProcessFunc3);
                        dS.setHighSpeedDelegate = new MTKHelper.CALLBACK_SET_HIGHSPEED_BAUDRATE(SetHighSpeedBaudrateFunc3);
                        dS.inBromStageDelegate = new MTKHelper.CALLBACK_IN_BROM_STAGE(InBromStageFunc3);
                        dS.flashDownloadInitDelegate = new MTKHelper.CALLBACK_FLASH_DOWNLOAD_INIT(FlashDownloadInitFunc3);
                        dS.flashDownloadDelegate = new MTKHelper.CALLBACK_FLASH_DOWNLOAD(FlashDownloadFunc3);
                        dS.flashFormatInitDelegate = new MTKHelper.CALLBACK_FLASH_FORMAT_INIT(FlashFormatInitFunc3);
                        dS.flashFormatDelegate = new MTKHelper.CALLBACK_FLASH_FORMAT(FlashFormatFunc3);
                        break;
                    }
                case 4:
                    {
                        dS.bromWriteBufInitDelegate = new MTKHelper.CALLBACK_BROM_WRITE_BUF_INIT(BromWriteBufInitFunc4);
                        dS.bromWriteBufDelegate = new MTKHelper.CALLBACK_BROM_WRITE_BUF(BromWriteBufFunc4);
                        dS.beforeProcessDelegate = new MTKHelper.CALLBACK_BEFORE_PROCESS(BeforeProcessFunc4);
                        dS.setHighSpeedDelegate = new MTKHelper.CALLBACK_SET_HIGHSPEED_BAUDRATE(SetHighSpeedBaudrateFunc4);
                        dS.inBromStageDelegate = new MTKHelper.CALLBACK_IN_BROM_STAGE(InBromStageFunc4);
                        dS.flashDownloadInitDelegate = new MTKHelper.CALLBACK_FLASH_DOWNLOAD_INIT(FlashDownloadInitFunc4);
                        dS.flashDownloadDelegate = new MTKHelper.CALLBACK_FLASH_DOWNLOAD(FlashDownloadFunc4);
                        dS.flashFormatInitDelegate = new MTKHelper.CALLBACK_FLASH_FORMAT_INIT(FlashFormatInitFunc4);
                        dS.flashFormatDelegate = new MTKHelper.CALLBACK_FLASH_FORMAT(FlashFormatFunc4);
                        break;
                    }
            }
            // For a jigID outside 1 to 4, such as 0 or 5, no case matches and the struct comes
            // back exactly as constructed, with none of its delegates assigned here.
            return dS;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BromWriteBufInitFunc(IntPtr usrArg)
    {
            // Invoke runs the update on the UI thread and blocks the library's calling thread
            // until it finishes. If the UI thread is itself waiting for the download to end, this
            // call cannot complete, and Invoke throws if the form's window handle does not exist.
            this.Invoke(new MethodInvoker(delegate()
            {

                Update1("Bootloader download started,Please wait...", Color.Black, false);
            }));
            // usrArg is never read, and the result of the UI update does not affect the return
            // value.
            return 0;
        }
        /// <summary>
        /// finishedPercentage comes from the library as a byte. The (int) cast makes the string
        /// show it as a number, for example 42 becomes "42% Done". The jig's bar follows the
        /// percentage, and its DA label gets sentBytes and totalBytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BromWriteBufFunc(byte finishedPercentage, uint sentBytes, uint totalBytes, IntPtr usrArg)
    {
            // The status text and the progress helper run inside one Invoke, so both are updated
            // on the UI thread before the library gets control back.
            this.Invoke(new MethodInvoker(delegate()
            {


                Update1("Bootloader download in progress:" + (int)finishedPercentage + "% Done", Color.Black, false);
                // The helper is built afresh for each event and receives the three values as
                // copies. Jig 1 alone uses DaProgressClosure and UpdateProgress here; the other
                // jigs use their own JigNDaProgress type with Update.
                new DaProgressClosure { form = this, finishedPercentage = finishedPercentage, sentBytes = sentBytes, totalBytes = totalBytes }.UpdateProgress();
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BeforeProcessFunc(ref MTKHelper.DA_REPORT_T daReport, IntPtr usrArg)
    {
            // daReport is passed by ref but neither read nor changed, so the report goes back to
            // the library as it arrived.
            this.Invoke(new MethodInvoker(delegate()
            {
                    Update1("BootLoader Detected Successfully", Color.Black, false);

            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SetHighSpeedBaudrateFunc(byte BaudrateId, ref uint baudrate, IntPtr usrArg)
        {
            // Returns without writing to baudrate, so the ref value keeps whatever the library put
            // in it, and BaudrateId has no effect.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int InBromStageFunc(uint bromHandle, IntPtr hCOM, IntPtr usrArg)
        {
            // bromHandle and hCOM are ignored, and nothing is done with the port during this
            // stage.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashDownloadInitFunc(IntPtr usrArg)
        {
            this.Invoke(new MethodInvoker(delegate()
            {
                // Jigs 1, 2 and 4 show this exact text when the flash download starts.
                Update1("Download Started,Please wait...", Color.Black, false);
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashDownloadFunc(byte finishedPercentage, uint sentBytes, uint totalBytes, IntPtr usrArg)
        {
            this.Invoke(new MethodInvoker(delegate()
            {

                // For finishedPercentage 75, the status reads "Download in progress:75% Done". All
                // four jigs build the flash progress text in the same way, so only the helper on
                // the next line differs between them.
                Update1("Download in progress:" + (int)finishedPercentage + "% Done", Color.Black, false);
                // Jig1RomProgress takes the same four values as the boot-stage helper but is a
                // separate type, so boot-stage and flash progress are handled by different
                // helpers.
                new Jig1RomProgress { form = this, finishedPercentage = finishedPercentage, sentBytes = sentBytes, totalBytes = totalBytes }.Update();
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashFormatInitFunc(IntPtr usrArg)
        {
            // Format start is accepted and dropped, so no status text appears when formatting
            // begins.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashFormatFunc(byte finishedPercentage, IntPtr usrArg)
        {
            // finishedPercentage never reaches Update1 here, so format progress is not shown on
            // the form.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BromWriteBufInitFunc2(IntPtr usrArg)
    {
            this.Invoke(new MethodInvoker(delegate()
            {

                // Jig 2 labels its first stage SBL where jig 1 says Bootloader. Otherwise the
                // start handler matches jig 1's.
                Update1("SBL download started,Please wait...", Color.Black, false);
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BromWriteBufFunc2(byte finishedPercentage, uint sentBytes, uint totalBytes, IntPtr usrArg)
    {
            this.Invoke(new MethodInvoker(delegate()
            {

                // For finishedPercentage 8, this shows "SBL download in progress:8% Done".
                Update1("SBL download in progress:" + (int)finishedPercentage + "% Done", Color.Black, false);
                // sentBytes and totalBytes pass through untouched, for example 1048576 of 4194304
                // with finishedPercentage 25. Any ratio or formatting happens inside
                // Jig2DaProgress.
                new Jig2DaProgress { form = this, finishedPercentage = finishedPercentage, sentBytes = sentBytes, totalBytes = totalBytes }.Update();
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BeforeProcessFunc2(ref MTKHelper.DA_REPORT_T daReport, IntPtr usrArg)
        {
            // Unlike jig 1, nothing is shown when the library reaches this point, so jig 2 never
            // reports bootloader detection.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SetHighSpeedBaudrateFunc2(byte BaudrateId, ref uint baudrate, IntPtr usrArg)
        {
            // Leaves the library's baud rate as it is, the same as for jig 1.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int InBromStageFunc2(uint bromHandle, IntPtr hCOM, IntPtr usrArg)
        {
            // The handle and port arguments are unused for jig 2 as well.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashDownloadInitFunc2(IntPtr usrArg)
        {
            this.Invoke(new MethodInvoker(delegate()
            {
                Update1("Download Started,Please wait...", Color.Black, false);
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashDownloadFunc2(byte finishedPercentage, uint sentBytes, uint totalBytes, IntPtr usrArg)
        {
            this.Invoke(new MethodInvoker(delegate()
            {

                Update1("Download in progress:" + (int)finishedPercentage + "% Done", Color.Black, false);
                // Flash progress for jig 2 goes to Jig2RomProgress, which keeps it apart from the
                // SBL stage shown by Jig2DaProgress.
                new Jig2RomProgress { form = this, finishedPercentage = finishedPercentage, sentBytes = sentBytes, totalBytes = totalBytes }.Update();
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashFormatInitFunc2(IntPtr usrArg)
        {
            // Jig 2 shows nothing for format start.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashFormatFunc2(byte finishedPercentage, IntPtr usrArg)
        {
            // Jig 2 shows nothing for format progress.
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int BromWriteBufInitFunc3(IntPtr usrArg)
    {
            this.Invoke(new MethodInvoker(delegate()
            {

                // Jig 3 labels its first stage FAT, and its progress text below uses the same
                // label.
                Update1("FAT download started,Please wait...", Color.Black, false);
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BromWriteBufFunc3(byte finishedPercentage, uint sentBytes, uint totalBytes, IntPtr usrArg)
    {
            this.Invoke(new MethodInvoker(delegate()
            {

                Update1("FAT download in progress:" + (int)finishedPercentage + "% Done", Color.Black, false);
                // Jig3DaProgress receives the same three values as the other boot-stage helpers.
                new Jig3DaProgress { form = this, finishedPercentage = finishedPercentage, sentBytes = sentBytes, totalBytes = totalBytes }.Update();
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BeforeProcessFunc3(ref MTKHelper.DA_REPORT_T daReport, IntPtr usrArg)
    {
            // As with jigs 2 and 4, detection is not shown for jig 3.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SetHighSpeedBaudrateFunc3(byte BaudrateId, ref uint baudrate, IntPtr usrArg)
        {
            // The baud rate handler for jig 3 returns at once.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int InBromStageFunc3(uint bromHandle, IntPtr hCOM, IntPtr usrArg)
        {
            // The BROM-stage handler for jig 3 returns at once.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashDownloadInitFunc3(IntPtr usrArg)
        {

            this.Invoke(new MethodInvoker(delegate()
            {
                // The flash start message for jig 3 is written through Update1 in the same way as
                // for the other jigs.
                Update1("Download Started,Please wait..", Color.Black, false);
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashDownloadFunc3(byte finishedPercentage, uint sentBytes, uint totalBytes, IntPtr usrArg)
        {
            this.Invoke(new MethodInvoker(delegate()
            {

                Update1("Download in progress:" + (int)finishedPercentage + "% Done", Color.Black, false);
                // Jig 3 flash progress goes to Jig3RomProgress.
                new Jig3RomProgress { form = this, finishedPercentage = finishedPercentage, sentBytes = sentBytes, totalBytes = totalBytes }.Update();
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashFormatInitFunc3(IntPtr usrArg)
        {
            // No action is taken for format start on jig 3.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashFormatFunc3(byte finishedPercentage, IntPtr usrArg)
        {
            // No action is taken for format progress on jig 3.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BromWriteBufInitFunc4(IntPtr usrArg)
    {
            this.Invoke(new MethodInvoker(delegate()
            {

                // Jig 4 labels its first stage DATA_DOWNLOAD_V1, and the progress text below
                // repeats that label.
                Update1("DATA_DOWNLOAD_V1 download started,Please wait...", Color.Black, false);
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BromWriteBufFunc4(byte finishedPercentage, uint sentBytes, uint totalBytes, IntPtr usrArg)
    {
            this.Invoke(new MethodInvoker(delegate()
            {

                // For finishedPercentage 100, this shows "DATA_DOWNLOAD_V1 download in
                // progress:100% Done".
                Update1("DATA_DOWNLOAD_V1 download in progress:" + (int)finishedPercentage + "% Done", Color.Black, false);
                // Jig4DaProgress receives the same three values as the other boot-stage helpers.
                new Jig4DaProgress { form = this, finishedPercentage = finishedPercentage, sentBytes = sentBytes, totalBytes = totalBytes }.Update();
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        int BeforeProcessFunc4(ref MTKHelper.DA_REPORT_T daReport, IntPtr usrArg)
    {
            // Jig 4 shows nothing at the before-process point.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SetHighSpeedBaudrateFunc4(byte BaudrateId, ref uint baudrate, IntPtr usrArg)
        {
            // baudrate stays as the library set it.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int InBromStageFunc4(uint bromHandle, IntPtr hCOM, IntPtr usrArg)
        {
            // The BROM-stage handler for jig 4 returns at once.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashDownloadInitFunc4(IntPtr usrArg)
        {
            this.Invoke(new MethodInvoker(delegate()
            {
                // Jig 4 shows the same start text as jigs 1 and 2.
                Update1("Download Started,Please wait...", Color.Black, false);
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashDownloadFunc4(byte finishedPercentage, uint sentBytes, uint totalBytes, IntPtr usrArg)
        {
            this.Invoke(new MethodInvoker(delegate()
            {

                Update1("Download in progress:" + (int)finishedPercentage + "% Done", Color.Black, false);
                // Jig 4 flash progress goes to Jig4RomProgress.
                new Jig4RomProgress { form = this, finishedPercentage = finishedPercentage, sentBytes = sentBytes, totalBytes = totalBytes }.Update();
            }));
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashFormatInitFunc4(IntPtr usrArg)
        {
            // No action is taken for format start on jig 4.
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FlashFormatFunc4(byte finishedPercentage, IntPtr usrArg)
        {
            // This last handler of the jig 4 set does nothing, but it has to exist because
            // SetDelegateStructMTK binds it to the format slot.
            return 0;
        }

    }
}
