/*
 * Drives a GPS module over a serial port. It sends text commands and reads back both command
 * replies and NMEA sentences. Every received chunk goes into two buffers. ExecuteCommand polls one
 * buffer for an expected reply. The other buffer builds up until it matches two patterns, and is
 * then handed to a background Analysis thread. Under a lock, that thread updates a shared
 * GPS_NMEA_INFO with a status field, a satellite count and parallel lists of satellite IDs and
 * signal values. The port-name constructor must run before any parsing, because it creates those
 * lists and opens the port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ObnoNor
{
    /// <summary>
    /// Owns a single SerialPort. Construction with a port name opens it or throws; Close or Dispose
    /// releases it.
    /// </summary>
    public class ModuleSerialPort : IDisposable
    {
        /// <summary>
        /// This port is replaced by the parameterless constructor and set to null by Close and
        /// Dispose. After either call, ExecuteCommand's write throws, which it catches and reports
        /// as false, and data still arriving is read through the event's own port.
        /// </summary>
        public SerialPort sp = new SerialPort();

        /// <summary>
        /// Holds the text for command replies. The DataReceived handler appends to it on the port's
        /// thread while ExecuteCommand polls it on the caller's thread. It is emptied before a
        /// non-empty command is written and after each successful match.
        /// </summary>
        private string resultContainer = string.Empty;

        /// <summary>
        /// Pending sentence text that builds up across chunks until both patterns in
        /// sp_DataReceived match. The AnalysisData setter replaces whatever is pending.
        /// </summary>
        private string analysisData = string.Empty;

        /// <summary>
        /// The lists inside this struct are created only by the port-name constructor.
        /// ResetNMEAInfo and Analysis expect them to be non-null.
        /// </summary>
        private GPS_NMEA_INFO nmeaInfo;

        /// <summary>
        /// Makes Analysis threads run one at a time, so two batches never interleave their list
        /// updates.
        /// </summary>
        private object lockThis = new object();

        /// <summary>
        /// Since GPS_NMEA_INFO is a struct, the getter returns a copy. The count and status in the
        /// copy are snapshots, but its two lists are the same List objects that Analysis keeps
        /// changing.
        /// </summary>
        public GPS_NMEA_INFO NMEAInfo
        {
            get { return nmeaInfo; }
            set { nmeaInfo = value; }
        }

        public string AnalysisData
        {
            set { analysisData = value; }
        }

        /// <summary>
        /// Builds an unopened port with default settings and does not create the NMEA lists.
        /// </summary>
        public ModuleSerialPort()
        {
            sp = new SerialPort();
        }

        /// <summary>
        /// The lists are created before the port opens, because DataReceived can fire as soon as
        /// Open returns, and Analysis writes into them. If opening fails, the constructor throws
        /// with portName in the message.
        /// </summary>
        public ModuleSerialPort(string portName, int baud = 9600, string flowControl = "NO")
        {
            nmeaInfo.SatelliteIDs = new List<int>();
            nmeaInfo.CNos = new List<int>();
            if (!OpenPortFunc(portName, baud, flowControl))
            {
                throw new Exception(string.Format(Res(15294), portName));
            }
        }

        /// <summary>
        /// Does the same as Close and also suppresses finalization. The null check makes a second
        /// call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (sp != null)
            {
                if (sp.IsOpen)
                {
                    sp.Close();
                }
                sp = null;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls are harmless. The NMEA info is left as it was.
        /// </summary>
        public void Close()
        {
            if (sp != null)
            {
                if (sp.IsOpen)
                {
                    sp.Close();
                }
                sp = null;
            }
        }

        /// <summary>
        /// Sets 8 data bits and one stop bit. The flow-control text is compared with three strings;
        /// a value that matches none leaves Handshake at the port's default. The handler is
        /// attached before Open so that early data is not missed. Any exception from a setting or
        /// from Open is logged and returns false.
        /// </summary>
        private bool OpenPortFunc(string portName, int baudrate = 9600, string flowContrl = "NO")
        {
            try
            {
                sp.PortName = portName;
                sp.BaudRate = baudrate;
                sp.StopBits = StopBits.One;
                sp.DataBits = 8;
                if (flowContrl.Equals(Res(9966)))
                {
                    sp.Handshake = Handshake.None;
                }
                else if (flowContrl.Equals(Res(15318)))
                {
                    sp.Handshake = Handshake.XOnXOff;
                }
                else if (flowContrl.Equals(Res(15326)))
                {
                    sp.Handshake = Handshake.RequestToSend;
                }
                sp.Encoding = Encoding.GetEncoding(Res(15334));
                sp.DataReceived += new SerialDataReceivedEventHandler(sp_DataReceived);
                sp.NewLine = Res(504);
                sp.Open();
                if (sp.IsOpen)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                TelleLix.Debug(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sentences can arrive split across chunks. Parsing therefore waits until the built-up
        /// text matches both patterns; until then each chunk just stays in analysisData.
        /// </summary>
        private void sp_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string received = string.Empty;
            // The port comes from the event, since Close and Dispose clear sp; a port already
            // closed has nothing more to give.
            try
            {
                received = ((SerialPort)sender).ReadExisting();
            }
            catch (InvalidOperationException)
            {
                return;
            }
            TelleLix.Info(string.Format(Res(15344), received));
            analysisData = analysisData + received;
            resultContainer = resultContainer + received;

            if (!Regex.IsMatch(analysisData, Res(15354), RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                return;
            }
            if (!Regex.IsMatch(analysisData, Res(15404), RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                return;
            }

            // Each completed batch gets its own thread, so this handler returns quickly. The
            // string passed in is the current text, and the buffer is then emptied for the next
            // batch. IsBackground keeps these threads from holding the process open. The lock
            // serializes them, but not necessarily in arrival order.
            Thread analysisThread = new Thread(new ParameterizedThreadStart(Analysis));
            analysisThread.IsBackground = true;
            analysisThread.Start(analysisData);
            analysisData = string.Empty;
        }

        /// <summary>
        /// Splits the batch into sentences, and each sentence into fields on ',' and '*', so a
        /// trailing checksum becomes its own field. For example, "A,b,c*7F" gives four fields. A
        /// malformed sentence is logged and ends the whole batch, so the sentences after it are not
        /// read.
        /// </summary>
        private void Analysis(object newData)
        {
            lock (lockThis)
            {
                foreach (string sentence in Regex.Split(newData.ToString(), Res(15470)))
                {
                    if (sentence.StartsWith(Res(15482)))
                    {
                        string[] fields = sentence.Split(new char[] { ',', '*' });
                        if (fields.Length > 3)
                        {
                            // Only the two accepted values in field 2 are stored in GPRMCStatus.
                            // Any other value ends the batch.
                            if (fields[2].Equals(Res(15498)) || fields[2].Equals(Res(15504)))
                            {
                                nmeaInfo.GPRMCStatus = fields[2];
                                continue;
                            }
                            TelleLix.Debug(string.Format(Res(15510), sentence, fields[2]));
                            return;
                        }
                        TelleLix.Debug(string.Format(Res(15560), sentence));
                        return;
                    }

                    // Field 2 is a message number, field 3 is the satellite count, and from field
                    // 4 on come blocks of four fields per satellite: the ID, two further values,
                    // and the signal value.
                    if (sentence.StartsWith(Res(15592)))
                    {
                        string[] fields = sentence.Split(new char[] { ',', '*' });
                        int fieldCount = fields.Length;
                        if (fieldCount > 7)
                        {
                            int messageNumber = 0;
                            int satelliteId = 0;
                            int cno = 0;
                            try
                            {
                                messageNumber = Convert.ToInt32(fields[2]);
                            }
                            catch (Exception ex)
                            {
                                TelleLix.Debug(string.Format(Res(15608), sentence, fields[2], ex.ToString()));
                                return;
                            }
                            // Message number 1 starts a fresh set. It clears the lists and the
                            // count, and also GPRMCStatus, so a status read earlier in the same
                            // batch is lost.
                            if (1 == messageNumber)
                            {
                                ResetNMEAInfo();
                            }
                            try
                            {
                                nmeaInfo.SatellitesCount = Convert.ToInt32(fields[3]);
                            }
                            catch (Exception ex)
                            {
                                TelleLix.Debug(string.Format(Res(15676), sentence, fields[3], ex.ToString()));
                                return;
                            }

                            // The 5 removes the four leading fields and the checksum. For example,
                            // 4 satellites give 4 + 16 + 1 = 21 fields and (21 - 5) / 4 = 4
                            // blocks. 8 fields give 0 blocks.
                            int satelliteBlocks = (fieldCount - 5) / 4;
                            for (int block = 0; block < satelliteBlocks; block++)
                            {
                                try
                                {
                                    satelliteId = Convert.ToInt32(fields[4 + block * 4]);
                                }
                                catch (Exception ex)
                                {
                                    TelleLix.Debug(string.Format(Res(15742), sentence, fields[4 + block * 4], ex.ToString()));
                                    return;
                                }
                                // A satellite in view but not tracked has no signal value; it is
                                // passed over and the rest of the batch is still read.
                                try
                                {
                                    cno = Convert.ToInt32(fields[7 + block * 4]);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                                // This check runs after the signal value is parsed. A satellite
                                // with no signal value is skipped before reaching it, but an empty
                                // middle field ends the batch.
                                if (fields[5 + block * 4].Equals(string.Empty) || fields[6 + block * 4].Equals(string.Empty))
                                {
                                    return;
                                }

                                // A known ID gets its signal value overwritten in place; a new ID
                                // is appended to both lists. The two lists therefore stay the same
                                // length and aligned by index, and a repeated ID keeps a single
                                // entry holding its latest value.
                                int index = 0;
                                for (; index < nmeaInfo.SatelliteIDs.Count; index++)
                                {
                                    if (nmeaInfo.SatelliteIDs[index].Equals(satelliteId))
                                    {
                                        nmeaInfo.CNos[index] = cno;
                                        break;
                                    }
                                }
                                if (index == nmeaInfo.SatelliteIDs.Count)
                                {
                                    nmeaInfo.SatelliteIDs.Add(satelliteId);
                                    nmeaInfo.CNos.Add(cno);
                                }
                            }
                        }
                        else
                        {
                            // A sentence of 7 fields or fewer clears all stored info and ends the
                            // batch.
                            ResetNMEAInfo();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only from Analysis, with the lock held. It needs the lists created by the port-name
        /// constructor.
        /// </summary>
        private void ResetNMEAInfo()
        {
            nmeaInfo.SatellitesCount = 0;
            nmeaInfo.SatelliteIDs.Clear();
            nmeaInfo.CNos.Clear();
            nmeaInfo.GPRMCStatus = string.Empty;
        }

        /// <summary>
        /// Returns an empty string for any platform other than MTK, on a failed command, or when
        /// the reply does not match. Otherwise it takes the first capture of group 1 and drops its
        /// last character if that character equals the given string.
        /// </summary>
        public string ReadGPSKernelVersion(MyEnum.GPSPlatform pf = MyEnum.GPSPlatform.MTK)
        {
            string version = string.Empty;
            if (pf != MyEnum.GPSPlatform.MTK)
            {
                return version;
            }

            string response = string.Empty;
            if (!ExecuteCommand(Res(15808), Res(15834), 5000, ref response, true))
            {
                return version;
            }

            Match match = new Regex(Res(15880), RegexOptions.IgnoreCase | RegexOptions.Singleline).Match(response);
            if (!match.Success)
            {
                return version;
            }

            version = match.Groups[1].Captures[0].Value;
            if (version.Substring(version.Length - 1, 1).Equals(Res(15930)))
            {
                version = version.Substring(0, version.Length - 1);
            }
            return version;
        }

        /// <summary>
        /// Clearing the buffer before the write keeps stale text from satisfying the match; an
        /// empty command keeps earlier text. WriteLine appends sp.NewLine. The loop polls without
        /// pausing until a match or until timeout milliseconds pass. Regex mode returns the matched
        /// text; plain mode returns waitResult itself. Duration() keeps elapsed non-negative if the
        /// clock moves backwards.
        /// </summary>
        private bool ExecuteCommand(string atCommand, string waitResult, int timeout, ref string actualRes, bool isRegex = false)
        {
            if (!atCommand.ToLower().Equals(string.Empty))
            {
                resultContainer = "";
            }

            try
            {
                sp.WriteLine(atCommand);
                TelleLix.Info(string.Format(Res(15936), DateTime.Now.ToString(Res(15962)), atCommand));
            }
            catch (Exception ex)
            {
                TelleLix.Debug(Res(16012) + ex.ToString());
                return false;
            }

            DateTime startTime = DateTime.Now;
            while (true)
            {
                DateTime currentTime = DateTime.Now;
                if (isRegex)
                {
                    Match match = new Regex(waitResult, RegexOptions.IgnoreCase | RegexOptions.Singleline).Match(resultContainer);
                    if (match.Success)
                    {
                        actualRes = match.Value;
                        resultContainer = string.Empty;
                        return true;
                    }
                }
                else if (resultContainer.Contains(waitResult))
                {
                    actualRes = waitResult;
                    resultContainer = string.Empty;
                    return true;
                }

                TimeSpan elapsed = currentTime.Subtract(startTime).Duration();
                if (elapsed.TotalMilliseconds >= timeout)
                {
                    TelleLix.Debug(string.Format(Res(16032), waitResult, timeout, atCommand));
                    return false;
                }
            }
        }

        /// <summary>
        /// Waits up to 5000 ms for a plain substring reply and reports only whether it arrived.
        /// </summary>
        public bool SendCNoCmd()
        {
            string response = string.Empty;
            return ExecuteCommand(Res(16126), Res(16228), 5000, ref response, false);
        }

        /// <summary>
        /// Returns the string that the call gives for id. The patterns, commands and log formats in
        /// this class come through it.
        /// </summary>
        private static string Res(int id)
        {
            return (string)vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(id);
        }

        /// <summary>
        /// SatelliteIDs and CNos are parallel lists, so entry i of CNos belongs to entry i of
        /// SatelliteIDs.
        /// </summary>
        public struct GPS_NMEA_INFO
        {
            public int SatellitesCount;
            public List<int> SatelliteIDs;
            public List<int> CNos;
            public string GPRMCStatus;
        }
    }
}
