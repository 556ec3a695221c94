/*
 * Static helpers that share no state. They read and write appSettings add entries by key, convert
 * between bytes and hex text, turn a decimal string into hex, RSA-decrypt Base64 text into UTF-8,
 * and read the host name. Each config call loads the file again, and UpdateAppConfig saves it
 * right away.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Net;
using System.Security.Cryptography;

namespace ObnoNor
{
    /*
     * 项目：升级工具
     * 类名: CommonFunction
     * 功能：公用的方法
     * 版本：1.0.0 2018-1-17
     * */
    public static class CommonFunction
    {
        #region 读取 xml中appsettings节点（读取key对应的value）
        public static string GetAppConfig(string strKey, string filePath)
        {
            XmlDocument xDoc = new XmlDocument();
            // A null XmlResolver stops Load from fetching external DTDs or entities that the file
            // references.
            xDoc.XmlResolver = null;
            XmlNode xNode; //建立XmlNode接收读取到的Xml节点的数值 
            XmlElement xElem1;//定义一个XmlElement 用于获取某一个相同XmlNode节点里面的数值 
            string value;

            try
            {
                xDoc.Load(filePath);//加载该文件 
                xNode = xDoc.SelectSingleNode("//appSettings"); //返回读取XmlNode数据。SelectSingleNode方法选择匹配XPath 表达式的第一个 XmlNode。 
                // Because the path starts with //, it searches the whole document rather than only
                // under xNode. A key containing an apostrophe makes the XPath invalid, and a
                // missing appSettings node makes xNode null; both end in the catch.
                xElem1 = (XmlElement)xNode.SelectSingleNode("//add[@key='" + strKey + "']");//定义一个XmlElement 用于获取某一个相同XmlNode节点里面的数值 

                if (xElem1 != null)
                {
                    value = xElem1.GetAttribute("value");
                }
                else
                {
                    value = string.Empty;
                }
            }
            catch
            {
                // A missing file, malformed XML or absent node all return empty here, the same
                // result as a key that is not found.
                value = string.Empty;
            }

            return value;
        }
        #endregion

        #region 修改xml文件中key的值

        public static void UpdateAppConfig(string strKey, string newValue, string filePath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;

            // Nothing here catches exceptions. A missing file, appSettings node or key throws to
            // the caller, so the file is saved only when the key exists.
            xDoc.Load(filePath);

            XmlNode xNode;
            XmlElement xElem1;
            XmlElement xElem2;

            xNode = xDoc.SelectSingleNode("//appSettings");

            xElem1 = (XmlElement)xNode.SelectSingleNode("//add[@key='" + strKey + "']");

            xElem1.SetAttribute("value", newValue);

            xDoc.Save(filePath);
        }
        #endregion

        public static string GenConnectionString(string serverIP)
        {
            return "server=" + serverIP + ";"; 
        }

        #region 将byte转换为16进制字符串

        /// <summary>
        /// Writes each byte as two uppercase hex digits. A count of -1 converts every byte;
        /// otherwise only the first count are converted, e.g. {0x0A,0xFF} with count 1 gives "0A".
        /// Null input gives an empty string.
        /// </summary>
        public static string ByteToHexStr(byte[] bytes, int count = -1)
        {
            string returnStr = "";

            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (count == -1)
                    {
                        returnStr += bytes[i].ToString("X2");
                    }
                    else
                    {
                        if (i >= count)
                            break;

                        returnStr += bytes[i].ToString("X2");
                    }
                }
            }

            return returnStr;
        }
        #endregion


        #region 将16进制字符串转byte数组

        public static byte[] HexStrToHexByte(string hexStr)
        {
            //每两位16进制数代表一个hex值（每两位16进制数代表一位的值）
            //所以32位=16字节长度
            byte[] hexValue = new byte[hexStr.Length / 2];

            try
            {
                int y = 0;

                // Pairs are read left to right, and an odd trailing character is ignored, e.g.
                // "ABC" gives the single byte 0xAB. Any non-hex pair is rethrown as a generic
                // exception.
                for (int x = 0; x <= hexStr.Length - 2; x += 2)
                {
                    hexValue[y] = (Byte)Convert.ToInt32(hexStr.Substring(x, 2), 16);
                    y++;
                }
            }
            catch
            {

                throw new Exception("不支持的类型");
            }
            return hexValue;
        }
        #endregion


        #region 转double16进制

        public static string ConvertDecimalToDoubleHex(string source)
        {
            string returnValue = string.Empty;
            try
            {
                //先把十进制值转成十六进制
                returnValue = Convert.ToString(Convert.ToInt32(source), 16);//  ((16)),16进制，如果需要更改进制的表示方法的话，直接把参数改成相应进制位数即可。 
                // A single digit is padded to two, e.g. "10" becomes "a" and then "0a". Output is
                // lowercase, and a non-numeric source returns empty through the catch.
                if (returnValue.Length < 2)
                    returnValue = "0" + returnValue;
            }
            catch
            {
            }

            return returnValue;
        } 
        #endregion

        #region 解密
        public static string RSADecrypt(string content)
        {
            string publicKey = "<RSAKeyValue><Modulus>8BwevLeFoQqWtu840FjvikJ6jNpNwJhkmHsaPgxRJfvlmvgG5W5B6XUEYYTvZ84DkwBry/zroeRGTJ+A9dOkk9EhshrIERGAje1NgX1dwfuqz6MNIrCMFSjs4DP+Gq7tV4dAxSmEZgbcbD/eSh1wmK51MaJEi20n/EOFl0rULZE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>|<RSAKeyValue><Modulus>y/eTN4PM5zo1qiPj+XAUWUAV9hE/oTJijOwBmk95zUlaJaUjK35LXCFNh/28/DC4AznU4vF4pFfO6ZhBO4sVSyementDZ4kFss28nptBmzxNC921wTIrl5FYmEbphK0F/QY/1RdSBw5KG2Ccb6c8jPCvUdYdL+hHlNgdUWP2ejM=</Modulus><Exponent>AQAB</Exponent><P>zBTg2t30cDSYqJyb79naKLQ7+LC+wdydONYnSK2xT+AE/xawAPxMhIUnJfj9cHz3xEgVoq1VaWbo25LqZDyGBQ==</P><Q>5C6viOd/66OhJzuHKykpkNTx2q6Jrmj3dZOTo/z9EKgg7bsPDqA8ptgW+S/I45uSTGqj3OpNYaxF4uZaI+OAlQ==</Q><DP>r58S/dgou6aQ7EetSkbnGWH1ZnPE/ld5kjadqtTO7LZgOrCsf2cUgSnRHtAr9Br9O5tNgHFHxilM6u578n4PXQ==</DP><DQ>b9xIHD9IwOssfkC2gxJPSDSNPpeDWgdaPNqd9y9bYn+Uhq8WkwCfgR6xG5AbYStO/q2JJ7I71U0Xvo5M+nv06Q==</DQ><InverseQ>xd7pWQ/q8Luezco/4Q292TUGlQQGR3QIUL/9/m+Eh8MYzY/4JuZkU1b53NsO7lcL2OI07FSOSrA35eIYuqHNsw==</InverseQ><D>M7HJjDnaFYlT7OzqV9Tgg41Zi+Fdg+k7jpG9WD9ytorlvnfMUHBx1Q8EqauwVC4uKy4VSPgdwT9O6CrxmEUke+j9l6ns1cvbomAxmVvGaIoW/5Hes1IOJYyk77ID5KwlwVaO7tBbqb/W8plSVQPKStEKerp49PuHdehtNJdUEIE=</D></RSAKeyValue>";
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

            rsa.FromXmlString(publicKey);

            // Content must be Base64. Passing false selects PKCS#1 v1.5 padding, and any failure
            // throws to the caller.
            byte[] dataStream = rsa.Decrypt(Convert.FromBase64String(content), false);

            return Encoding.UTF8.GetString(dataStream);
        } 
        #endregion

        #region 获取主机名
        /// <summary>
        /// 获取主机名
        /// </summary>
        /// <returns></returns>
        public static string GetPCName()
        {
            try
            {
                return Dns.GetHostName();
            }
            catch
            {
                // A failed host name lookup returns empty instead of throwing.
                return string.Empty;
            }
        } 
        #endregion
    }
}
