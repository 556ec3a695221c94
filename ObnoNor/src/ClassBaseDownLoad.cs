/*
 * Builds, sends and checks framed commands for a device's firmware download over the link held in
 * classSerialPort, and computes a firmware file's size and CRC. STDownLoadCMD wraps a command and
 * its payload in a head byte, a big-endian length, a CRC-32 and a tail byte, then passes the frame
 * to SendCommandFrame. SendCommandFrame collects the reply, checks its echo fields and CRC, and
 * maps its status byte to a message. SendCommandFrameSYNC instead resends a raw byte sequence
 * until an expected byte pattern arrives, and WaitForResponse, which the three erase helpers use,
 * waits for the single DEVICE_ACK byte. Failure texts come from two-entry tables indexed by
 * language, and the sending methods report through ref strings: one holds a message and one holds
 * a send/receive trace.
 */
namespace ObnoNor
{
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Ports;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System;
    public class ClassBaseDownLoad
    {
        /// <summary>
        /// ST_HEAD (0xAA) opens every frame STDownLoadCMD builds and marks where SendCommandFrame
        /// starts collecting a reply. ST_TAIL (0x55) closes both.
        /// </summary>
        protected const byte ST_HEAD = 170;
        protected const byte ST_TAIL = 85;
        /// <summary>
        /// This is the smallest reply SendCommandFrame accepts: head, two response command bytes,
        /// two unchecked bytes, two echoed command bytes, a zero byte, the status byte, four CRC
        /// bytes and the tail, which is 1+2+2+2+1+1+4+1 = 14.
        /// </summary>
        protected const byte ST_CMDRES_LEN = 14;
        protected const byte ST_CMDRES_STATUS_ONE = 0;
        /// <summary>
        /// Status codes are read from reply byte 8. SendCommandFrame's switch treats only
        /// ST_CMDRES_STATUS_SUCCESS as success and gives each other listed code its own message
        /// table; any unlisted value falls to STCMDUNKNOWN_ERROR.
        /// </summary>
        protected const byte ST_CMDRES_STATUS_SUCCESS = 0;
        protected const byte ST_CMDRES_STATUS_FAIL = 1;
        protected const byte ST_CMDRES_STATUS_CRCERROR = 2;
        protected const byte ST_CMDRES_STATUS_TIMEOUT = 3;
        protected const byte ST_CMDRES_STATUS_NONSUPPORT = 4;
        protected const byte ST_CMDRES_STATUS_PACKETERROR = 5;
        protected const byte ST_CMDRES_STATUS_STASYNCERROR = 16;
        protected const byte ST_CMDRES_STATUS_STACHANGEBAUDERROR = 17;
        protected const byte ST_CMDRES_STATUS_STABOOTERROR = 18;
        protected const byte ST_CMDRES_STATUS_STAFWERROR = 19;
        protected const byte ST_CMDRES_STATUS_STAFWDATAERROR = 20;
        protected const byte ST_CMDRES_STATUS_MCUERASEERROR = 0x20;
        protected const byte ST_CMDRES_STATUS_MCUWRITEERROR = 0x21;
        /// <summary>
        /// Every message table below gets two entries in the static constructor, one per value of
        /// language, so language must be 0 or 1 whenever a table is indexed.
        /// </summary>
        protected static readonly string[] FIRMWARE_CODESIZE_ERROR;
        protected static readonly string[] FIRMWARE_LOADCATCH_ERROR;
        protected static readonly string[] NMEA_RATE_ERROR;
        protected static readonly string[] NMEA_RATECATCH_ERROR;
        protected static readonly string[] FWUGCMD_NVALID_ERROR;
        protected static readonly string[] FWUGCMD_NMEAPORTNVALID_ERROR;
        protected static readonly string[] FWUGCMD_CATCH_ERROR;
        protected static readonly string[] STSYNC1_ERROR;
        protected static readonly string[] STSYNC2_ERROR;
        protected static readonly string[] STSYNC_ERROR;
        protected static readonly string[] STCMDADDR_ERROR;
        protected static readonly string[] STCMDFWINFO_ERROR;
        protected static readonly string[] STCMDSTART_ERROR;
        protected static readonly string[] STCMDDATAS_ERROR;
        protected static readonly string[] STCMDFAIL_ERROR;
        protected static readonly string[] STCMDCRC_ERROR;
        protected static readonly string[] STCMDTIMEOUT_ERROR;
        protected static readonly string[] STCMDNONSUPPORT_ERROR;
        protected static readonly string[] STCMDPACKET_ERROR;
        protected static readonly string[] STCMDSTASYNC_ERROR;
        protected static readonly string[] STCMDSTACHANGEBAUD_ERROR;
        protected static readonly string[] STCMDSTABOOT_ERROR;
        protected static readonly string[] STCMDSTAFW_ERROR;
        protected static readonly string[] STCMDSTAFWDATA_ERROR;
        protected static readonly string[] STCMDMCUERASE_ERROR;
        protected static readonly string[] STCMDMCUWRITE_ERROR;
        protected static readonly string[] STCMDUNKNOWN_ERROR;
        protected static readonly string[] STCMDSTAFORMAT1_ERROR;
        protected static readonly string[] STCMDSTAFORMAT2_ERROR;
        protected static readonly string[] STCMDSENDTIMEOUT_ERROR;
        protected static readonly string[] STCMDSENDCATCH_ERROR;
        protected static readonly string[] STCCMDRESCRC_ERROR;
        /// <summary>
        /// The static constructor sets this to 204 (0xCC), and it is the only byte WaitForResponse
        /// accepts as the device's acknowledgement.
        /// </summary>
        protected static readonly byte DEVICE_ACK;
        protected static readonly string[] DEVICE_ACK_ERROR;
        protected static readonly string[] ERASE_PROGRAM_ERROR;
        protected static readonly string[] ERASE_NVM_ERROR;
        protected static readonly string[] ERASE_LTO_ERROR;
        protected static readonly string[] SENDCHANGE_BAUD_RATE;
        protected static readonly string[] SENDBAUD_RATE_VAL;
        protected static readonly string[] SENDBAUD_RATE_CHANGED;
        protected static readonly string[] SENDCHANGE_BAUD_RATE_CATCHERROR;
        protected static readonly string[] SENDHOSTREADY_ERROR;
        protected static readonly string[] SENDFLASHREADY_ERROR;
        protected static readonly string[] SENDSYN_TIMEOUT_ERROR;
        protected static readonly string[] SENDSYN_CATCH_ERROR;
        protected static readonly string[] GETFLASHBIN_ERROR;
        protected static readonly string[] WRITEFLASHBIN_ERROR;
        protected static readonly string[] WRITEFLASHBIN_CATCH_ERROR;
        protected static readonly string[] WRITEFWIMAGE_ERROR;
        protected static readonly string[] WRITEFWIMAGE_CATCH_ERROR;
        protected static readonly string[] ERASEFLASHPRO_ERROR;
        protected static readonly string[] ERASEFLASHNVM_ERROR;
        protected static readonly string[] ERASEFLASHLTO_ERROR;
        protected static readonly string[] WRITEFLASHDATA_ERROR;
        protected static readonly string[] WRITEFLASHDATA_CRC_ERROR;
        protected static readonly string[] WRITEFLASHDATA_CATCH_ERROR;
        /// <summary>
        /// These back DLProgressNow and DLProgressStep, which expose them read-only; no method in
        /// this class changes them.
        /// </summary>
        protected int iDLProgressNow = 0;
        protected int iDLProgressStep = 0;
        /// <summary>
        /// All port reads and writes here go through classSerialPort.sp. If classSerialPort is
        /// unset when a send or wait method runs, the exception is caught inside that method and it
        /// returns false.
        /// </summary>
        protected ModuleSerialPort classSerialPort;
        /// <summary>
        /// Index into the two-entry message tables (0 or 1).
        /// </summary>
        protected int language;
        protected string ba = "";
        protected BinaryWriter mWriter;
        /// <summary>
        /// WaitForResponse checks for pending bytes on classSerialPort.sp but reads the byte itself
        /// through mReader, so mReader must be set before that method runs.
        /// </summary>
        protected BinaryReader mReader;
        /// <summary>
        /// Inside the methods below, the name strLogString refers to their ref string parameter,
        /// which hides this field, so none of them adds to this list.
        /// </summary>
        public List<string> strLogString = new List<string>();

        /// <summary>
        /// Runs once, before the class is first used, and fills each message table with two entries
        /// and sets DEVICE_ACK.
        /// </summary>
        static ClassBaseDownLoad()
        {
            FIRMWARE_CODESIZE_ERROR = new string[] { "", "" };
            FIRMWARE_LOADCATCH_ERROR = new string[] { "", "" };
            NMEA_RATE_ERROR = new string[] { "", "" };
            NMEA_RATECATCH_ERROR = new string[] { "", "" };
            FWUGCMD_NVALID_ERROR = new string[] { "", "" };
            FWUGCMD_NMEAPORTNVALID_ERROR = new string[] { "", "" };
            FWUGCMD_CATCH_ERROR = new string[] { "", "" };
            STSYNC1_ERROR = new string[] { "", "" };
            STSYNC2_ERROR = new string[] { "", "" };
            STSYNC_ERROR = new string[] { "", "" };
            STCMDADDR_ERROR = new string[] { "", "" };
            STCMDFWINFO_ERROR = new string[] { "", "" };
            STCMDSTART_ERROR = new string[] { "", "" };
            STCMDDATAS_ERROR = new string[] { "", "" };
            STCMDFAIL_ERROR = new string[] { "", "" };
            STCMDCRC_ERROR = new string[] { "", "" };
            STCMDTIMEOUT_ERROR = new string[] { "", "" };
            STCMDNONSUPPORT_ERROR = new string[] { "", "" };
            STCMDPACKET_ERROR = new string[] { "", "" };
            STCMDSTASYNC_ERROR = new string[] { "", "" };
            STCMDSTACHANGEBAUD_ERROR = new string[] { "", "" };
            STCMDSTABOOT_ERROR = new string[] { "", "" };
            STCMDSTAFW_ERROR = new string[] { "", "" };
            STCMDSTAFWDATA_ERROR = new string[] { "", "" };
            STCMDMCUERASE_ERROR = new string[] { "", "" };
            STCMDMCUWRITE_ERROR = new string[] { "", "" };
            STCMDUNKNOWN_ERROR = new string[] { "", "" };
            STCMDSTAFORMAT1_ERROR = new string[] { "", "" };
            STCMDSTAFORMAT2_ERROR = new string[] { "", "" };
            STCMDSENDTIMEOUT_ERROR = new string[] { "", "" };
            STCMDSENDCATCH_ERROR = new string[] { "", "" };
            STCCMDRESCRC_ERROR = new string[] { "", "" };
            DEVICE_ACK = 204;
            DEVICE_ACK_ERROR = new string[] { "", "" };
            ERASE_PROGRAM_ERROR = new string[] { "", "" };
            ERASE_NVM_ERROR = new string[] { "", "" };
            ERASE_LTO_ERROR = new string[] { "", "" };
            SENDCHANGE_BAUD_RATE = new string[] { "", "" };
            SENDBAUD_RATE_VAL = new string[] { "", "" };
            SENDBAUD_RATE_CHANGED = new string[] { "", "" };
            SENDCHANGE_BAUD_RATE_CATCHERROR = new string[] { "", "" };
            SENDHOSTREADY_ERROR = new string[] { "", "" };
            SENDFLASHREADY_ERROR = new string[] { "", "" };
            SENDSYN_TIMEOUT_ERROR = new string[] { "", "" };
            SENDSYN_CATCH_ERROR = new string[] { "", "" };
            GETFLASHBIN_ERROR = new string[] { "", "" };
            WRITEFLASHBIN_ERROR = new string[] { "", "" };
            WRITEFLASHBIN_CATCH_ERROR = new string[] { "", "" };
            WRITEFWIMAGE_ERROR = new string[] { "", "" };
            WRITEFWIMAGE_CATCH_ERROR = new string[] { "", "" };
            ERASEFLASHPRO_ERROR = new string[] { "", "" };
            ERASEFLASHNVM_ERROR = new string[] { "", "" };
            ERASEFLASHLTO_ERROR = new string[] { "", "" };
            WRITEFLASHDATA_ERROR = new string[] { "", "" };
            WRITEFLASHDATA_CRC_ERROR = new string[] { "", "" };
            WRITEFLASHDATA_CATCH_ERROR = new string[] { "", "" };
        }

        /// <summary>
        /// Bytes of the firmware image sent so far, and the image's size (0 until the firmware is
        /// loaded); the progress monitors divide the one by the other.
        /// </summary>
        public int DownLoadCounter { get; protected set; }

        public int FileSize { get; protected set; }

        /// <summary>
        /// Returns FileSize under another name.
        /// </summary>
        public int m_GetDownloadFileSize
        {
            get => this.FileSize;
        }

        public int DLProgressNow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => 
                this.iDLProgressNow;
        }

        public int DLProgressStep
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => 
                this.iDLProgressStep;
        }
        /// <summary>
        /// Repeats the write-and-poll cycle until the bytes read contain dataAck as one consecutive
        /// run, or until about iTimeOut milliseconds of 10 ms passes have gone by. It returns true
        /// only when the match is found. If the port is not open it returns false at once, but
        /// strResFrameInfo is still wrapped into the trace form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SendCommandFrameSYNC(byte[] dataSend, byte[] dataAck, ref string strLogString, ref string strResFrameInfo, int iTimeOut)
        {
            bool flag = false;
            try
            {
                if (this.classSerialPort.sp.IsOpen)
                {
                    int waited = 0;
                    int matched = 0;
                    while (true)
                    {
                        // The whole sequence is written again on every pass, so the device
                        // receives it once per pass of about 10 ms until it answers or the time
                        // runs out.
                        this.classSerialPort.sp.Write(dataSend, 0, dataSend.Length);
                        Thread.Sleep(10);
                        int count = this.classSerialPort.sp.BytesToRead;
                        if (count > 0)
                        {
                            byte[] buffer = new byte[count];
                            this.classSerialPort.sp.Read(buffer, 0, count);
                            strResFrameInfo = strResFrameInfo + BitConverter.ToString(buffer);
                            // The matched counter survives across reads, so an acknowledgement
                            // split over two reads still matches. With dataAck {0x11, 0x22}, a
                            // read of 11 followed by a read of 22 takes matched from 1 to 2. Any
                            // byte that breaks the run sets matched back to 0.
                            for (int i = 0; (i < count) && (matched < dataAck.Length); i++)
                            {
                                if (dataAck[matched] == buffer[i])
                                {
                                    matched++;
                                }
                                else
                                {
                                    matched = 0;
                                }
                            }
                            if (matched == dataAck.Length)
                            {
                                flag = true;
                                break;
                            }
                        }
                        // Each pass counts as 10 ms. With iTimeOut 100 there are at most 10
                        // passes; with 0 or less exactly one pass runs.
                        waited += 10;
                        if (waited >= iTimeOut)
                        {
                            break;
                        }
                    }
                    strLogString = "Get Device Sync Timeout:";
                }
            }
            catch
            {
                strLogString = "Get Device Sync error!";
            }
            // Whatever the caller had in strResFrameInfo, plus the hex of every byte read, ends up
            // after "Receive:"; both parts are dash-separated hex from BitConverter.ToString.
            strResFrameInfo = 
                "Send: " + BitConverter.ToString(dataSend) + " Receive: " + strResFrameInfo + "\r\n";
            return flag;
        }
        /// <summary>
        /// Writes dataSend once, then polls every pass for a reply frame starting with ST_HEAD and
        /// ending with ST_TAIL. Once a frame of at least ST_CMDRES_LEN bytes is complete it checks
        /// the expected response bytes, the echoed command bytes and the CRC, then reads the status
        /// byte. Only a success status returns true; every other outcome leaves a message in
        /// strLogString.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SendCommandFrame(byte[] dataSend, byte bCmdRes1, byte bCmdRes2, ref string strLogString, ref string strResFrameInfo, int iTimeOut)
        {
            bool flag = false;
            try
            {
                List<byte> list = new List<byte>();
                if (this.classSerialPort.sp.IsOpen)
                {
                    int waited = 0;
                    this.classSerialPort.sp.Write(dataSend, 0, dataSend.Length);
                    // These flags and list persist across reads, so a reply arriving in several
                    // pieces is assembled into one frame.
                    bool headSeen = false;
                    bool tailSeen = false;
                    while (true)
                    {
                        int count = this.classSerialPort.sp.BytesToRead;
                        if (count > 0)
                        {
                            byte[] buffer = new byte[count];
                            this.classSerialPort.sp.Read(buffer, 0, count);
                            strResFrameInfo = strResFrameInfo + BitConverter.ToString(buffer);
                            for (int i = 0; i < buffer.Length; i++)
                            {
                                // Only the first head byte clears list and starts collecting. A
                                // later 0xAA inside the reply is kept as data because headSeen is
                                // already true.
                                if ((buffer[i] == ST_HEAD) && !headSeen)
                                {
                                    list.Clear();
                                    headSeen = true;
                                }
                                if (headSeen)
                                {
                                    list.Add(buffer[i]);
                                }
                                // A tail byte ends the frame only once a head has been seen and
                                // a whole reply (ST_CMDRES_LEN bytes) has been collected, so a 0x55
                                // ahead of the head or inside the reply is not taken for the tail.
                                // Bytes after the tail in the same read are dropped.
                                if (headSeen && (buffer[i] == ST_TAIL) && (list.Count >= ST_CMDRES_LEN))
                                {
                                    tailSeen = true;
                                    break;
                                }
                            }
                            if ((headSeen & tailSeen) && (list.Count >= ST_CMDRES_LEN))
                            {
                                // The CRC covers bytes 1 through Count-6, that is, everything
                                // between the head and the CRC field. For a 14-byte reply that is
                                // indices 1 to 8, compared with indices 9 to 12, most significant
                                // byte first as UINTToByteArray orders them.
                                uint crc32val = ClassCommon.calculate_ether_crc32(0, list.ToArray(), 1, list.Count - 6);
                                byte[] crcBytes = this.UINTToByteArray(crc32val);
                                // Bytes 1 and 2 must be the expected response pair. Bytes 5 and 6
                                // must echo dataSend[1] and dataSend[2], the first two command
                                // bytes STDownLoadCMD placed after the head. Byte 7 must be zero.
                                if ((list[1] != bCmdRes1) || (list[2] != bCmdRes2) || (list[5] != dataSend[1]) || (list[6] != dataSend[2]) || (list[7] != 0))
                                {
                                    strLogString = STCMDSTAFORMAT2_ERROR[this.language];
                                }
                                else if ((crcBytes[0] != list[list.Count - 5]) || (crcBytes[1] != list[list.Count - 4]) || (crcBytes[2] != list[list.Count - 3]) || (crcBytes[3] != list[list.Count - 2]))
                                {
                                    strLogString = STCCMDRESCRC_ERROR[this.language];
                                }
                                else
                                {
                                    switch (list[8])
                                    {
                                        case ST_CMDRES_STATUS_SUCCESS:
                                            flag = true;
                                            break;

                                        case ST_CMDRES_STATUS_FAIL:
                                            strLogString = STCMDFAIL_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_CRCERROR:
                                            strLogString = STCMDCRC_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_TIMEOUT:
                                            strLogString = STCMDTIMEOUT_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_NONSUPPORT:
                                            strLogString = STCMDNONSUPPORT_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_PACKETERROR:
                                            strLogString = STCMDPACKET_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_STASYNCERROR:
                                            strLogString = STCMDSTASYNC_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_STACHANGEBAUDERROR:
                                            strLogString = STCMDSTACHANGEBAUD_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_STABOOTERROR:
                                            strLogString = STCMDSTABOOT_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_STAFWERROR:
                                            strLogString = STCMDSTAFW_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_STAFWDATAERROR:
                                            strLogString = STCMDSTAFWDATA_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_MCUERASEERROR:
                                            strLogString = STCMDMCUERASE_ERROR[this.language];
                                            break;

                                        case ST_CMDRES_STATUS_MCUWRITEERROR:
                                            strLogString = STCMDMCUWRITE_ERROR[this.language];
                                            break;

                                        default:
                                            strLogString = STCMDUNKNOWN_ERROR[this.language];
                                            break;
                                    }
                                }
                                // Any complete frame ends the wait, whether its checks passed or
                                // not.
                                break;
                            }
                            // This is reached only while the frame is still incomplete. The
                            // message stays until a later read completes the frame or the wait
                            // ends.
                            strLogString = STCMDSTAFORMAT1_ERROR[this.language];
                        }
                        // Each pass sleeps about 1 ms, so iTimeOut counts passes rather than
                        // giving an exact time.
                        waited++;
                        Thread.Sleep(1);
                        if (waited >= iTimeOut)
                        {
                            break;
                        }
                    }
                    // On any failure, including a frame rejected above, the send-timeout text is
                    // appended to whatever message is already there.
                    if (!flag)
                    {
                        strLogString = strLogString + STCMDSENDTIMEOUT_ERROR[this.language];
                    }
                }
            }
            catch
            {
                strLogString = STCMDSENDCATCH_ERROR[this.language];
            }
            strResFrameInfo = "Send: " + BitConverter.ToString(dataSend) + " Receive: " + strResFrameInfo + "\r\n";
            return flag;
        }
        /// <summary>
        /// Builds the frame and sends it. For a two-byte bCmd and a four-byte payload the frame is
        /// 0xAA, two command bytes, two length bytes, four data bytes, four CRC bytes and 0x55,
        /// which is 14 bytes. It returns SendCommandFrame's result, or false if iLength differs
        /// from bSendData.Length; in that case no message is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool STDownLoadCMD(ushort iLength, byte[] bCmd, byte[] bSendData, byte bCmdRes1, byte bCmdRes2, int iTimeOut, ref string strLogString, ref string strResFrameInfo)
        {
            try
            {
                if (iLength == bSendData.Length)
                {
                    List<byte> list = new List<byte>();
                    list.Add(ST_HEAD);
                    list.AddRange(bCmd);
                    // The length goes out high byte first, so iLength 0x0104 becomes 0x01 and then
                    // 0x04.
                    list.Add((byte) (iLength >> 8));
                    list.Add((byte) iLength);
                    list.AddRange(bSendData);
                    // The CRC starts at index 1, so it covers the command, length and data but not
                    // the head. The tail is added after the CRC and is not covered.
                    uint crc32val = ClassCommon.calculate_ether_crc32(0, list.ToArray(), 1, list.Count - 1);
                    byte[] buffer = this.UINTToByteArray(crc32val);
                    list.AddRange(buffer);
                    list.Add(ST_TAIL);
                    return this.SendCommandFrame(list.ToArray(), bCmdRes1, bCmdRes2, ref strLogString, ref strResFrameInfo, iTimeOut);
                }
            }
            catch
            {
                strLogString = STCMDSENDCATCH_ERROR[this.language];
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SendLoopCommandFrame(byte[] dataSend, byte[] dataAck, ref string strLogString, int iTimeOut)
        {
            return false;
        }
        /// <summary>
        /// Splits a 32-bit value into four bytes, most significant first, so 0x12345678 becomes 12
        /// 34 56 78. Both frame building and reply checking use this order for the CRC.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected byte[] UINTToByteArray(uint iInDataVal)
        {
            byte[] buff = new byte[4];
            buff[0] = (byte) (iInDataVal >> 24);
            buff[1] = (byte) (iInDataVal >> 0x10);
            buff[2] = (byte) (iInDataVal >> 8);
            buff[3] = (byte) iInDataVal;
            return buff;
        }
        /// <summary>
        /// Writes nothing to the port; it only waits for DEVICE_ACK. On failure it replaces any
        /// message WaitForResponse left with ERASE_PROGRAM_ERROR. strRunLogString receives
        /// WaitForResponse's receive trace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool EraseFlashProgramArea(ref string strLogString, ref string strRunLogString, int iTimeOut)
        {
            bool flag = this.WaitForResponse(ref strLogString, ref strRunLogString, iTimeOut);
            if (!flag)
            {
                strLogString = ERASE_PROGRAM_ERROR[this.language];
            }
            return flag;
        }
        /// <summary>
        /// Same ACK wait as EraseFlashProgramArea, but reports ERASE_NVM_ERROR on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool EraseFlashNVMArea(ref string strLogString, ref string strRunLogString, int iTimeOut)
        {
            bool flag = this.WaitForResponse(ref strLogString, ref strRunLogString, iTimeOut);
            if (!flag)
            {
                strLogString = ERASE_NVM_ERROR[this.language];
            }
            return flag;
        }
        /// <summary>
        /// Same ACK wait as EraseFlashProgramArea, but reports ERASE_LTO_ERROR on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool EraseFlashLTOArea(ref string strLogString, ref string strRunLogString, int iTimeOut)
        {
            bool flag = this.WaitForResponse(ref strLogString, ref strRunLogString, iTimeOut);
            if (!flag)
            {
                strLogString = ERASE_LTO_ERROR[this.language];
            }
            return flag;
        }
        /// <summary>
        /// Polls every 10 ms until DEVICE_ACK is read or timeout milliseconds are used up; with a
        /// timeout of 0 or less it returns false without reading. Other bytes are read and ignored.
        /// Only an exception sets strLogString.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool WaitForResponse(ref string strLogString, ref string strResFrameInfo, int timeout)
        {
            int waited = 0;
            try
            {
                while (waited < timeout)
                {
                    if (this.classSerialPort.sp.BytesToRead > 0)
                    {
                        // Only one byte is taken per pass even if several are waiting, so a
                        // backlog of other bytes delays the ACK by 10 ms per byte.
                        byte received = this.mReader.ReadByte();
                        // The trace is overwritten on each byte, so it holds only the last byte
                        // read, written in decimal.
                        strResFrameInfo = "Receive data: " + received.ToString() + "\r\n";
                        if (received == DEVICE_ACK)
                        {
                            return true;
                        }
                    }
                    Thread.Sleep(10);
                    waited += 10;
                }
            }
            catch
            {
                strLogString = DEVICE_ACK_ERROR[this.language];
            }
            return false;
        }
        /// <summary>
        /// Opens the file read-only and computes its CRC, first feeding in the file length and then
        /// the file contents. It returns true with iImageSize and iCRC set. On any exception it
        /// returns false, and both ref values are left as they were because they are assigned only
        /// after both CRC steps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool GetUpgrateFirmCRC(string myFirmPath, ref uint iImageSize, ref uint iCRC)
        {
            FileStream stream = null;
            try
            {
                stream = new FileStream(myFirmPath, FileMode.Open, FileAccess.Read);
                stream.Seek(0L, SeekOrigin.Begin);
                // The cast keeps only the low 32 bits of the length, so files of 4 GiB or more
                // report a wrapped size.
                uint iinput = (uint) stream.Length;
                // The result of the length pass is the starting value for the pass over the
                // stream, so the final CRC depends on both the length and the contents.
                uint crc32val = ClassCommon.calculate_ether_crc32(0, iinput);
                crc32val = ClassCommon.calculate_ether_crc32(crc32val, stream);
                iImageSize = iinput;
                iCRC = crc32val;
                stream.Close();
                return true;
            }
            catch
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
            return false;
        }
    }
}
