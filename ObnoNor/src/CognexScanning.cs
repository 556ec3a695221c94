/*
 * Sends one text command to a scanner over TCP and returns the reply it reads back. It returns an
 * empty string when nothing arrives or any step fails. Each Scan call opens a new connection,
 * writes, reads once, then closes the stream and the client. Exceptions are only logged through
 * TelleLix.Debug.
 */
using System;
using System.Text;
using System.Net.Sockets;

namespace ObnoNor
{
    public class CognexScanning
    {
        /*
         * 项目：条码扫描
         * 类名：CognexScanning
         * 功能：向扫描笔发送指令，并返回反馈信息
         * 版本：1.0.0 2016-12-26
         * */

        public static string Scan(string ip, int port, string message)
        {
            string returnData = string.Empty;

            try
            {
                TcpClient cognexClient = new TcpClient(ip, port);
                NetworkStream stream = cognexClient.GetStream();

                // A read that waits more than 2000 ms throws, and the inner catch logs it, so Scan
                // returns empty.
                stream.ReadTimeout = 2000;
                stream.WriteTimeout = 1000;

                try
                {
                    byte[] senddata = Encoding.Default.GetBytes(message);

                    stream.Write(senddata, 0, senddata.Length);

                    //接收数据
                    byte[] receivedata = new byte[10 * 1024];
                    // Only one Read is made, so the reply is whatever the first read delivers, up
                    // to 10240 bytes.
                    int receivecount = stream.Read(receivedata, 0, receivedata.Length);

                    if (receivecount > 0)
                    {
                        returnData = Encoding.Default.GetString(receivedata, 0, receivecount);
                    }
                }
                catch (Exception ee)
                {

                    TelleLix.Debug(ee.ToString());
                }
                finally
                {
                    if (stream != null)
                        stream.Close();

                    if (cognexClient != null)
                        cognexClient.Close();
                }

            }
            catch (Exception ex)
            {

                TelleLix.Debug(ex.ToString());
            }
           
            return returnData;
        }
    }
}
