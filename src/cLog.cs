/*
 * Writes log text to files as one Base64-encoded UTF-8 line per entry and reads such files back,
 * decoding each line. The two-argument Print appends a timestamped entry to data.rdb under the
 * given folder and restarts that file once it holds more than 100 lines. The four-argument Print
 * writes an entry without a timestamp to any named file. The read methods swallow failures and
 * return whatever they have, which may be an empty list or an empty string.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace GalviVel.SllSetter
{
    
    public class cLog
    {
       
        public static void Print(string path,string Line)
        {
            int inum = 0;
            // Counting stops at 101, enough to know the limit is passed. With 101 or more lines
            // the file is overwritten and holds only the new entry, while a file of 100 lines is
            // appended to and reaches 101.
            if (File.Exists(path + "\\data.rdb"))
            {
                StreamReader sr = new StreamReader(path + "\\data.rdb", true);
                string lineData;
                while ((lineData = sr.ReadLine()) != null)
                {
                    inum = inum + 1;
                    if (inum > 100)
                    {
                        break;
                    }
                }
                sr.Close();
            }
            bool isApp = true;
            if (inum > 100)
            {
                isApp = false;
            }
            // The timestamp uses a 24-hour clock, and "\r" joins it to the message inside the
            // encoded text.
            Line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +  "\r" + Line;

            StreamWriter sw = new StreamWriter(path+"\\data.rdb", isApp);

            sw.WriteLine(EncodeBase64(Encoding.UTF8, Line));
            sw.Flush();
            sw.Close();
        }

        public static void Print(string path, string Line, string filename, bool isAppend)
        {
            StreamWriter sw = new StreamWriter(path + "\\"+filename, isAppend);

            sw.WriteLine(EncodeBase64(Encoding.UTF8, Line));
            sw.Flush();
            sw.Close();
        }


        /// <summary>
        /// 读日志解码
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<string> ReadDecodeLines(string path)
        {
            List<string> results = new List<string>();
            try
            {
            using (StreamReader sr = new StreamReader(path, true))
            {
            string lineData="";
            while ((lineData = sr.ReadLine()) != null)
            {                
                // A line that is not valid Base64 throws, which ends reading, but the lines
                // decoded before it are still returned.
                results.Add(DecodeBase64(lineData));
            }
            }
            }
            catch
            {}
            return results;
        }

        public static string ReadDecodeLine(string path, string filename)
        {
            string outdata = "";
            try
            {
                using (StreamReader sr = new StreamReader(path+"\\"+ filename, true))
                {
                // Only the first line is decoded. An empty file gives a null line, the decode
                // throws, and the catch leaves the result as an empty string.
                outdata = DecodeBase64(sr.ReadLine());
                }
            }
            catch
            { }
            return outdata;
        }

        public static string EncodeBase64(Encoding encode, string source)
        {
            string result = "";
            byte[] bytes = encode.GetBytes(source);
            try
            {
                result = Convert.ToBase64String(bytes);
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }

       
        public static string DecodeBase64(Encoding encode, string result)
        {
            string decode = "";
            // Invalid Base64 throws here, outside the try, so the fallback below covers only the
            // text conversion; the readers in this class catch that exception.
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encode.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }


        public static string DecodeBase64(string result)
        {
            return DecodeBase64(Encoding.UTF8, result);
        }
    }
}
