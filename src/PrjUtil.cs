/*
 * Static helpers for path and size formatting, starting a browser, a reversible key-based string
 * cipher, reading cipher-protected configuration values, file version lookup, date packing and log
 * appending. EncryStr turns text into a hex string using ExchangeStr and ByteToHex. DecryStr
 * undoes it with StringToHexByte and the same segment reversal, so the two must change together.
 * ReadSystemEncryptStr chains GetAppCodeKey, the configuration reader and DecryStr, so stored
 * values must come from EncryStr with the configured key. No state is kept between calls.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace LiveUpdate
{ 
    public static class PrjUtil
    {
        //对特定路径字符串整理，末尾保证包含"\"
        public static string IncludeTrailingBackslash(string dirPath)
        {
            // Appends a backslash unless the last character already is one, e.g. "C:\Temp" gives
            // "C:\Temp\". An empty path becomes a single backslash, because the check at index -1
            // fails.
            string tmp = dirPath;
            if (!PrjUtil.IsPathDelimiter(tmp, tmp.Length-1))
            {
                tmp += "\\";
                return tmp;
            }
            else
                return tmp;
        }

        //对特定路径字符串整理，末尾保证包含"\"
        public static string IncludeTrailingBackslash(string dirPath, string fileName)
        {
            // Joins fileName to dirPath with one backslash when dirPath does not already end in
            // one, e.g. "C:\Temp" and "a.txt" give "C:\Temp\a.txt". A separator at the start of
            // fileName is not checked.
            string tmp = dirPath;
            if (!PrjUtil.IsPathDelimiter(tmp, tmp.Length - 1))
            {
                tmp = tmp + "\\" + fileName;
                return tmp;
            }
            else
                return tmp + fileName;
        }

        //IsPathDelimiter 字符是否为特定“\”字符
        public static bool IsPathDelimiter(string s, int index)
        {
            // Index 0 and out-of-range indexes, including -1 from an empty string, report false
            // instead of throwing.
            return (index > 0) && (index < s.Length) && (s[index] == '\\');
        }

        //获得文件大小bytes为单位
        public static string GetFileSizeStr(UInt64 bytes)
        {
            //文件为空
            if (bytes == 0)
                return "";

            //1GB以上
            if (bytes >= 1073741824)
                return string.Format("{0:F1}", (double)bytes / 1024 / 1024 / 1024) + "GB";

            //1MB以上
            if (bytes >= 1048576) 
                return string.Format("{0}", bytes / 1024 / 1024) + "MB";  
            
            //1KB以上
            if (bytes >= 1024) 
                return string.Format("{0}", bytes / 1024) + "KB";
            
            // Thresholds are checked from largest down. MB and KB use integer division, so 1536
            // bytes gives "1KB", while GB keeps one decimal, so 1610612736 gives "1.5GB". Values
            // under 1024 carry no unit suffix.
            return string.Format("{0}", bytes);//小于1KB
        }

        //打开网页
        public static void OpenURL(string urlPage)
        {
            // Starts Internet Explorer by executable name rather than the default browser;
            // Process.Start throws if that executable cannot be found.
            Process.Start("IExplore.exe", urlPage);
        }

        // 将可显示字符转换为整数
        public static byte Ord(char c)
        {
            // Convert.ToByte throws OverflowException for character codes above 255, so the cipher
            // only handles single-byte character codes.
            return Convert.ToByte(c);
        }

        //将整数转换为可显示字符
        public static char Chr(byte b)
        {
            return Convert.ToChar(b);
        } 

        //半字字符串逆序，如“abcdef”变成“fedcba”
        public static void ExchangeStr(ref StringBuilder source, int nSize)
        {
            char ctemp;
            // Reverses the first nSize characters in place by swapping mirror pairs and leaves
            // later characters untouched, e.g. "abcdef" with nSize 4 becomes "dcbaef". An nSize
            // below 2 does nothing.
            if (nSize >= 2)
            {
                for (int i = 0; i <= nSize / 2 - 1; i++)
                {
                    ctemp = source[i];
                    source[i] = source[nSize - 1 - i];
                    source[nSize - 1 - i] = ctemp;
                }
            }
        }

        //字符串，并非换行字符，如 84523D5B -> 0x84,0x52,0x3d,0x5b
        public static string StringToHexByte(string srcString)
        {
            // Reads two hex digits per output character. An odd trailing digit is dropped by the
            // halving, so "4A6" yields one character with code 0x4A, and non-hex digits make
            // Convert.ToByte throw.
            int strLen = srcString.Length / 2;
            StringBuilder value = new StringBuilder(strLen);
            value.Length = strLen;
            for (int i = 0; i < value.Length; i++)
                value[i] = Convert.ToChar(Convert.ToByte(srcString.Substring(i * 2, 2), 16));
            return value.ToString();
        }

        public static StringBuilder ByteToHex(byte b)
        {
            // Returns two uppercase hex digits followed by a NUL, e.g. 61 (0x3D) gives '3', 'D',
            // '\0'; callers read only the first two.
            StringBuilder value = new StringBuilder(3);
            value.Length = 3;
            value.Capacity = 3;
            if(b/16 >9 )
            {
                value[0] = Chr((byte)((b / 16)-10 + Ord('A')));
            }else
            {
                value[0] = Chr((byte)(b/16+Ord('0'))); 
            }
            if (b % 16 > 9)
            {
                value[1] = Chr((byte)( (b%16)-10 + Ord('A')));
            }else
            {
                value[1] = Chr((byte)(b%16+Ord('0')));
            }
            value[2] = '\0';
            return value;
        }

        //对string型明文加密，加密算法如下：
        //Step1. 源串与密钥长度差依次与密钥各字符异或，得到分隔字符N，存于结果末位。
        //Step2. 源串循环与密钥按位异或，再与N异或。
        //Step3. 按密钥字符ASCII码%10的长度对异或后的字符串分段逆序。
        //Step4. 将字符串中的每个字符转化为ASCII码的16进制。
        //source 源字符串，非换行符，可以是字母等可显示字符，key 密钥
        public static string EncryStr(string source, string key)
        {
            // An empty source returns "" before the key is used. Otherwise the key must be
            // non-empty, because later indexing by iTest % keyLen divides by its length.
            if (source == "") return "";
            int keyLen, sourceLen, offset; //字符串长度，偏移量        
            StringBuilder value;//储存加密后生成的字符串
            int arryLen;
            StringBuilder tempArry;  //操作和中间过度用
            StringBuilder tempArry1; //操作和中间过度用
            int iTest, iTest1, iTest2, iTest4;
            sourceLen = source.Length;
            keyLen = key.Length;
            // arryLen is the longer of source and key plus one, and the extra slot holds separator
            // N. With source length 5 and key length 3, offset is 13 and arryLen is 6, so the hex
            // output fills 12 characters and the last stays '\0', which DecryStr's halving drops.
            if (sourceLen > keyLen) offset = 2 * (sourceLen + 1) + 1;
            else offset = 2 * (keyLen + 1) + 1;
            value = new StringBuilder(offset);
            arryLen = offset / 2;
            tempArry = new StringBuilder(arryLen);
            tempArry1 = new StringBuilder(arryLen);
            tempArry.Length = arryLen;
            tempArry1.Length = arryLen;
            value.Length = offset;
            // Step 1 starts from the length difference, wrapped into 0..255 when the key is
            // longer, e.g. 3 - 5 becomes 254.
            if (sourceLen - keyLen >= 0)
                tempArry[arryLen - 1] = Convert.ToChar(sourceLen - keyLen);
            else
                tempArry[arryLen - 1] = Chr(Convert.ToByte(sourceLen - keyLen + 256));

            // XORing with every key character in turn gives N, and DecryStr repeats the same XORs
            // to get the difference back.
            for (iTest = 0; iTest <= keyLen - 1; iTest++)
            {
                tempArry[arryLen - 1] = Chr(Convert.ToByte(Ord(tempArry[arryLen - 1]) ^ Ord(key[iTest])));
            }
            // Step 2 repeats the source cyclically when it is shorter than arryLen - 1, so every
            // data slot is filled.
            for (iTest = 0; iTest <= arryLen - 2; iTest++)
            {
                tempArry[iTest] = Chr(Convert.ToByte(Ord(source[iTest % sourceLen]) ^ Ord(key[iTest % keyLen]) ^ Ord(tempArry[arryLen - 1])));

            }
            // Step 3 takes segment lengths from successive key character codes modulo 10, e.g. key
            // "ab" gives 7, then 8. A length of 0 leaves iTest unchanged and moves on to the next
            // key character, and the last segment is clipped so slot arryLen - 1 (N) is never
            // reversed.
            for (iTest = 0, iTest2 = 0; iTest < arryLen - 1; iTest2++)
            {
                iTest1 = (Ord(key[iTest2 % keyLen])) % 10;
                if (iTest + iTest1 > arryLen - 1)
                    //处理完加密串最后一个字符串首元素后长度不足则取arryLen-1。
                    iTest1 = arryLen - 1 - iTest;
                tempArry1 = new StringBuilder(tempArry.ToString().Substring(iTest, iTest1));
                ExchangeStr(ref tempArry1, iTest1);//逆序处理
                for (iTest4 = 0; iTest4 <= iTest1 - 1; iTest4++)
                {
                    tempArry[iTest + iTest4] = tempArry1[iTest4];//不能直接取地址赋值
                }
                iTest = (iTest + iTest1);
            }

            // Step 4 writes each of the arryLen characters, N included, as two hex digits.
            for (iTest = 0; iTest <= arryLen - 1; iTest++)
            {
                tempArry1 = ByteToHex(Ord(tempArry[iTest]));//tempArry1转换成和了字母的ASCII码
                value[2 * iTest] = tempArry1[0];
                value[2 * iTest + 1] = tempArry1[1];
            }

            return value.ToString();
        }

        //对string型明文解密
        public static string DecryStr(string source, string key)//对string型明文解密
        {
            int sourceLen, keyLen;
            int iTemp, iTemp1, iTemp2, iTemp3, iTemp4;
            StringBuilder value;
            int arrySize;
            StringBuilder tempArry; //操作和中间过度用
            StringBuilder tempsourceBufArry;
            //还原出源字符串长及源字符串
            sourceLen = source.Length;
            keyLen = key.Length;
            // arrySize is the number of encoded characters. Halving the length ignores the
            // trailing '\0' that EncryStr leaves, and an empty source returns "" below.
            arrySize = sourceLen / 2;
            tempArry = new StringBuilder(StringToHexByte(source));
            tempsourceBufArry = new StringBuilder(arrySize);
            value = new StringBuilder(arrySize);
            tempsourceBufArry.Length = arrySize;
            if (arrySize <= 0)
            {
                return "";
            }

            // Repeats EncryStr's segment walk with the same key-derived lengths. Reversing a
            // segment twice restores it, so this undoes Step 3 when the key matches.
            for (iTemp = 0, iTemp1 = 0; iTemp < arrySize - 1; iTemp1++)
            {
                iTemp2 = (Ord(key[iTemp1 % keyLen])) % 10;
                
                if (iTemp + iTemp2 <= arrySize - 1)
                {
                    tempsourceBufArry = new StringBuilder(tempArry.ToString().Substring(iTemp, iTemp2));
                    ExchangeStr(ref tempsourceBufArry, iTemp2);
                    for (iTemp4 = 0; iTemp4 <= iTemp2 - 1; iTemp4++)
                    {
                        tempArry[iTemp + iTemp4] = tempsourceBufArry[iTemp4];
                    }
                }
                else
                {
                    // Clips the final segment the same way EncryStr does, so the separator in the
                    // last slot stays in place.
                    iTemp2 = arrySize - iTemp - 1;
                    tempsourceBufArry = new StringBuilder(tempArry.ToString().Substring(iTemp, iTemp2));
                    ExchangeStr(ref tempsourceBufArry, iTemp2);
                    for (iTemp4 = 0; iTemp4 <= iTemp2 - 1; iTemp4++)//回文处理
                    {
                        tempArry[iTemp + iTemp4] = tempsourceBufArry[iTemp4];
                    }
                }

                iTemp = (iTemp + iTemp2);
            }
            // XORing the separator with every key character recovers the length difference as a
            // byte.
            iTemp1 = Ord(tempArry[arrySize - 1]);
            for (iTemp3 = 0; iTemp3 <= keyLen - 1; iTemp3++)
            {
                iTemp1 = (iTemp1 ^ Ord(key[iTemp3]));
            }

            // The sbyte cast restores a negative difference, so this recovers differences from
            // -128 to 127. A stored 254 becomes -2, which with key length 5 gives source length 3.
            iTemp = (SByte)iTemp1 + keyLen;//值=异或后的最后一位值+密钥字符串长
            if (arrySize <= iTemp)
                iTemp2 = arrySize;
            else iTemp2 = iTemp;
            value.Length = iTemp2;
            for (iTemp3 = 0; iTemp3 <= iTemp2 - 1; iTemp3++)
            {
                value[iTemp3] = Chr(Convert.ToByte(Ord(tempArry[iTemp3]) ^ Ord(key[iTemp3 % keyLen]) ^ Ord(tempArry[arrySize - 1])));
            }

            //明文(source)循环异或密钥(key)，最后值为明文(source)的长度
            value.Length = iTemp; //还原出源字符串长

            return value.ToString();
        }

        public static string GetAppCodeKey()
        {
            // The null passed as default is the value ReadSystemEncryptStr checks when deciding
            // whether a key exists.
            return LiveUpdate.iniConfig.ReadValue(UpdateConsts.StrSystemSec, UpdateConsts.StrCodeKey2Ident, null);
        }

        public static string ReadSystemEncryptStr(string sectionName, string identName)
        {
            // Without a key the stored value is not read and string.Empty is returned. An empty
            // stored value also decrypts to "".
            string key = GetAppCodeKey();
            if(key != null)
                return PrjUtil.DecryStr(LiveUpdate.iniConfig.ReadValue(sectionName, identName, string.Empty), key);
            else
                return string.Empty;
        }

        //取exe/dll的编译版本
        public static string GetFileVersion(string fileName)
        {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(fileName);
            string fileVerTmp = versionInfo.FileVersion;
            string[] tmpc = fileVerTmp.Split('.');
            int[] tmp = new int[4];

            for (int i = 0; i < tmpc.Length; i++)
            {
                tmp[i] = Convert.ToInt32(tmpc[i]);
            }
            return string.Format("{0}.{1}.{2}", tmp[0], tmp[1], tmp[2]);
        }

        //获得年份数值
        public static int GetIntOfDate(int year, int month, int day)
        {
            // Packs year into bits 16 and up, month into bits 8–15 and day into bits 0–7, e.g. (1,
            // 2, 3) gives 0x010203. Month and day must be under 256 or they overlap the next
            // field.
            int src = (year << 16) | (month << 8) | day;
            return src;
        }

        //分解年份数值
        public static void GetDateFromInt(int src, ref int year, ref int month, ref int day)
        {
            // Inverse of GetIntOfDate: 0x010203 gives year 1, month 2 and day 3.
            year = src >> 16;
            month = (src >> 8) & 0x00ff; 
            day = src & 0x00ff;
        }

        //记录日志
        public static void Logout(string text)
        {
            // Appends one line in the system default encoding to Log\Logout.txt under the startup
            // folder, creating the file when it is missing. The Log folder must already exist, or
            // FileStream throws.
            FileStream fs = new FileStream( Path.Combine(Application.StartupPath, "Log\\Logout.txt"), FileMode.Append);
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);
            sw.WriteLine(text);
            sw.Close();
            fs.Close();
        }
    }
}
