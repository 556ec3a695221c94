namespace ObnoNor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Ports;

    /// <summary>
    /// Downloads MT3335 firmware over a serial line in ClassBaseDownLoad's frames: load the image,
    /// sync with the module and start its download agent (DA), erase (format) its flash areas,
    /// then send the image in blocks and finish with the image's size and CRC for the module to
    /// check. Each stage returns false with the reason in its error text; the port closes when a
    /// stage fails or the download ends.
    /// </summary>
    public class ClassL89H_DL : ClassBaseDownLoad
    {
        /// <summary>The host sends SYNC_CHAR until the module answers SYNC_ACK.</summary>
        public static readonly byte[] SYNC_CHAR = { 0x5A };
        public static readonly byte[] SYNC_ACK = { 0xA5, 0x5A };
        /// <summary>Commands; a reply carries the command's first byte with bit 7 set.</summary>
        public static readonly byte[] CMD_START_DA = { 0x01, 0x00 };
        public static readonly byte[] CMD_FW_INFO = { 0x02, 0x00 };
        public static readonly byte[] CMD_ERASE = { 0x03, 0x00 };
        public static readonly byte[] CMD_DATA = { 0x04, 0x00 };
        public static readonly byte[] CMD_END = { 0x05, 0x00 };
        /// <summary>The flash areas CMD_ERASE names: program, NVM and LTO.</summary>
        public const byte AREA_PROGRAM = 0, AREA_NVM = 1, AREA_LTO = 2;
        public const int BLOCK_SIZE = 1024;
        private const int CMD_TIMEOUT = 3000;
        private const int ERASE_TIMEOUT = 10000;

        private readonly string firmwarePath;
        private byte[] image;
        private uint imageCRC;

        public ClassL89H_DL(string portName, string firmwarePath, int language, int baudRate = 115200)
        {
            this.firmwarePath = firmwarePath;
            this.language = language;
            this.classSerialPort = new ModuleSerialPort();
            SerialPort sp = this.classSerialPort.sp;
            sp.PortName = portName;
            sp.BaudRate = baudRate;
            sp.ReadTimeout = CMD_TIMEOUT;
            sp.Open();
            this.mWriter = new BinaryWriter(sp.BaseStream);
            this.mReader = new BinaryReader(sp.BaseStream);
        }

        public bool LoadDownLoadFirmware(ref main_regionStruct region, ref string errorString)
        {
            this.iDLProgressStep = 1;
            uint size = 0;
            if (!this.GetUpgrateFirmCRC(this.firmwarePath, ref size, ref this.imageCRC))
            {
                errorString = FIRMWARE_LOADCATCH_ERROR[this.language] + this.firmwarePath;
                return Done(false);
            }
            if (size == 0)
            {
                errorString = FIRMWARE_CODESIZE_ERROR[this.language] + this.firmwarePath;
                return Done(false);
            }
            this.image = File.ReadAllBytes(this.firmwarePath);
            this.FileSize = this.image.Length;
            region.chip_Type = BBCHIP_TYPE.MT3335;
            region.cfgAddrType = CFGAddressType.AddressTypePhysical;
            region.romInfoList = new List<romStruct> { new romStruct { filePath = this.firmwarePath, name = Path.GetFileName(this.firmwarePath), beginAddress = 0, dlType = DownloadType.DownloadTypeROM } };
            return true;
        }

        public bool SyncWithDeviceAndDownLoadDA(ref string errorString)
        {
            this.iDLProgressStep = 2;
            string frames = string.Empty;
            bool synced = this.SendCommandFrameSYNC(SYNC_CHAR, SYNC_ACK, ref errorString, ref frames, CMD_TIMEOUT);
            this.strLogString.Add(frames);
            if (!synced)
            {
                errorString = STSYNC_ERROR[this.language] + errorString;
                return Done(false);
            }
            return Done(Command(CMD_START_DA, new byte[] { (byte)BBCHIP_TYPE.MT3335 }, CMD_TIMEOUT, ref errorString));
        }

        public bool FormnatArgProcess(ref string errorString)
        {
            this.iDLProgressStep = 3;
            string frames = string.Empty;
            return Done(Command(CMD_ERASE, new byte[] { AREA_PROGRAM }, CMD_TIMEOUT, ref errorString) && this.EraseFlashProgramArea(ref errorString, ref frames, ERASE_TIMEOUT)
                && Command(CMD_ERASE, new byte[] { AREA_NVM }, CMD_TIMEOUT, ref errorString) && this.EraseFlashNVMArea(ref errorString, ref frames, ERASE_TIMEOUT)
                && Command(CMD_ERASE, new byte[] { AREA_LTO }, CMD_TIMEOUT, ref errorString) && this.EraseFlashLTOArea(ref errorString, ref frames, ERASE_TIMEOUT));
        }

        /// <summary>
        /// Sends the image's size and CRC, then the image in blocks of BLOCK_SIZE behind their
        /// offset, then asks the module to finish, which it does only if what it received has the
        /// size and CRC it was told.
        /// </summary>
        public bool DownloadArgProcess(ref string errorString)
        {
            this.iDLProgressStep = 4;
            this.DownLoadCounter = 0;
            List<byte> info = new List<byte>(this.UINTToByteArray((uint)this.image.Length));
            info.AddRange(this.UINTToByteArray(this.imageCRC));
            if (!Command(CMD_FW_INFO, info.ToArray(), CMD_TIMEOUT, ref errorString))
            {
                return Done(false);
            }
            while (this.DownLoadCounter < this.image.Length)
            {
                int count = Math.Min(BLOCK_SIZE, this.image.Length - this.DownLoadCounter);
                List<byte> block = new List<byte>(this.UINTToByteArray((uint)this.DownLoadCounter));
                block.AddRange(new ArraySegment<byte>(this.image, this.DownLoadCounter, count));
                if (!Command(CMD_DATA, block.ToArray(), CMD_TIMEOUT, ref errorString))
                {
                    errorString = WRITEFLASHDATA_ERROR[this.language] + errorString;
                    return Done(false);
                }
                this.DownLoadCounter += count;
                this.iDLProgressNow = (int)(100L * this.DownLoadCounter / this.image.Length);
            }
            bool finished = Command(CMD_END, new byte[0], ERASE_TIMEOUT, ref errorString);
            this.classSerialPort.Close();
            return finished;
        }

        /// <summary>
        /// Sends one command frame and reads its reply; every frame but data blocks goes to the log.
        /// </summary>
        private bool Command(byte[] command, byte[] payload, int timeout, ref string errorString)
        {
            string frames = string.Empty;
            bool ok = this.STDownLoadCMD((ushort)payload.Length, command, payload, (byte)(command[0] | 0x80), command[1], timeout, ref errorString, ref frames);
            if (command != CMD_DATA)
            {
                this.strLogString.Add(frames);
            }
            return ok;
        }

        private bool Done(bool ok)
        {
            if (!ok)
            {
                this.classSerialPort.Close();
            }
            return ok;
        }
    }
}
