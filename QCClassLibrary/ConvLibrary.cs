using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace QCClassLibrary
{
    // Conv 함수용 Library
    public sealed class ConvLibrary
    {
        /// <summary> 지정한 개체를 String 으로 변환합니다 (Null 처리)</summary>
        /// <param name="objData">변환할 개체</param>
        /// <returns>반환값</returns>
        /// <remarks> 지정한 개체를 String 으로 변환합니다 (Null 처리)</remarks>
        public static String QCToString(object objData)
        {
            if (objData != null)
            {
                return objData.ToString();
            }
            else
            {
                return "";
            }
        }


        /// <summary> 지정한 개체를 Short 형식으로 변환합니다 (Error 처리)</summary>
        /// <param name="objData">변환할 개체</param>
        /// <returns>반환값</returns>
        /// <remarks> 지정한 개체를 Short 형식으로 변환합니다 (Error 처리)</remarks>
        public static short QCToInt16(object objData)
        {
            try
            {
                if (objData == null || objData.ToString().Length == 0)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToInt16(objData);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary> 지정한 개체를 Integer 형식으로 변환합니다 (Error 처리)</summary>
        /// <param name="objData">변환할 개체</param>
        /// <returns>반환값</returns>
        /// <remarks> 지정한 개체를 Integer 형식으로 변환합니다 (Error 처리)</remarks>
        public static int QCToInt32(object objData)
        {
            try
            {
                if (objData == null || objData.ToString().Length == 0)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToInt32(objData);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary> 지정한 문자열을 Integer 형식으로 변환합니다 (Error 처리)</summary>
        /// <param name="strData">변환할 문자열</param>
        /// <returns>반환값</returns>
        /// <remarks> 지정한 문자열을 Integer 형식으로 변환합니다 (Error 처리)</remarks>
        public static int QCStrToInt(string strData)
        {
            try
            {
                if (strData == null || strData.Length == 0)
                {
                    return 0;
                }
                else
                {
                    return int.Parse(strData, System.Globalization.NumberStyles.Integer | System.Globalization.NumberStyles.AllowThousands);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary> 지정한 개체를 Double 형식으로 변환합니다 (Error 처리)</summary>
        /// <param name="objData">변환할 개체</param>
        /// <returns>반환값</returns>
        /// <remarks> 지정한 개체를 Double 형식으로 변환합니다 (Error 처리)</remarks>
        public static Double QCToDouble(object objData)
        {
            try
            {
                if (objData == null || objData.ToString().Length == 0)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToDouble(objData);
                }
            }
            catch (System.FormatException)
            {
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary> DateTimeChk 날짜를 체크합니다. </summary>
        /// <param name="strData">체크할 문자열</param>
        /// <returns>반환값</returns>
        /// <remarks> DateTimeChk 날짜를 체크합니다.</remarks>
        public static bool QCDateTimeChk(String strData)
        {
            try
            {
                DateTime.Parse(strData);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary> QCToDateTimeString  날자형, String  날자형으로 변환</summary>
        /// <param name="objData">변환할 개체</param>
        /// <returns>반환값</returns>
        /// <remarks> QCToDateTimeString  날자형, String  날자형으로 변환</remarks>
        public static string QCToDateTimeString(object objData)
        {
            try
            {
                if (objData == null)
                {
                    return "";
                }
                else
                {
                    return DateTime.Parse(objData.ToString()).ToShortDateString() + " " + DateTime.Parse(objData.ToString()).ToString("HH:mm");
                }
            }
            catch (System.FormatException)
            {
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary> QCToDateString  날자형, String  날자형으로 변환</summary>
        /// <param name="objData">변환할 개체</param>
        /// <returns>반환값</returns>
        /// <remarks> QCToDateString  날자형, String  날자형으로 변환</remarks>
        public static string QCToDateString(object objData)
        {
            try
            {
                if (objData == null)
                {
                    return "";
                }
                else
                {
                    return DateTime.Parse(objData.ToString()).ToShortDateString();
                }
            }
            catch (System.FormatException)
            {
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary> QCToTimeString 날자형, String  시간형으로 변환</summary>
        /// <param name="objData">변환할 개체</param>
        /// <returns>반환값</returns>
        /// <remarks>  QCToTimeString 날자형, String  시간형으로 변환</remarks>
        public static string QCToTimeString(object objData)
        {
            try
            {
                if (objData == null)
                {
                    return "";
                }
                else
                {
                    return DateTime.Parse(objData.ToString()).ToString("HH:mm");
                }
            }
            catch (System.FormatException)
            {
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary> 파일명의 Directory 명 삭제(앞에 Directory만 날림)</summary>
        /// <param name="filename">변환할 파일명</param>
        /// <param name="path">변환할 경로</param>
        /// <returns>반환값</returns>
        /// <remarks></remarks>
        public static string QCGetFileName(string filename, string path)
        {
            if (filename != "")
            {
                string fullpath = Path.GetFullPath(path).ToUpper();

                // 파일명에 경로가 있다면 자른다.
                if (filename.ToUpper().StartsWith(fullpath))
                {
                    filename = filename.Remove(0, fullpath.TrimEnd('\\', '/').Length + 1);
                }
            }
            return filename;
        }

        /// <summary> 파일명의 Directory 명 삭제(앞에 Directory만 날림)</summary>
        /// <param name="filename">변환할 파일명</param>
        /// <param name="path">변환할 경로</param>
        /// <returns>반환값</returns>
        /// <remarks></remarks>
        public static string QCGetFileName2(string filename, string path)
        {
            if (filename != "")
            {
                string fullpath = Path.GetFullPath(path).ToUpper();

                // 파일명에 경로가 있다면 자른다.
                if (Path.GetDirectoryName(filename).ToUpper().StartsWith(fullpath))
                {
                    filename = filename.Remove(0, fullpath.Length);
                    if (filename[0].ToString() == "\\")
                    {
                        filename = filename.Remove(0, 1);
                    }
                }
            }
            return filename;
        }




        /// <summary>순수 데이타를 픽셀로 환산해준다</summary>
        /// <param name="data">순수 데이타</param>
        /// <returns>변환된 픽셀 데이타</returns>
        /// <remarks>  순수 데이타를 픽셀로 환산해준다.</remarks>
        public static double QCToPixel(double data)
        {
            try
            {
                int height = Screen.PrimaryScreen.Bounds.Height;
                int width = Screen.PrimaryScreen.Bounds.Width;
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>이미지를 Byte배열로 변환시킨다.</summary>
        /// <param name="img">변환할 이미지</param>
        /// <returns>Byte배열</returns>
        /// <remarks></remarks>
        public static Byte[] ImageToByteArray(System.Drawing.Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (Byte[])converter.ConvertTo(img, typeof(Byte[]));
        }
        /// <summary>ByteArray를 Image로 변환시킨다.</summary>
        /// <param name="b">변환할 ByteArray</param>
        /// <returns>Image</returns>
        /// <remarks></remarks>
        public static Image ByteArrayToImage(Byte[] b)
        {
            ImageConverter converter = new ImageConverter();
            return (Image)converter.ConvertFrom(b);
        }

        /// <summary> 지정한 String 을 Encrypt 합니다.</summary>
        /// <param name="str">문자열</param>
        /// <param name="key">암호화 키</param>
        /// <returns>암호화된 문자열</returns>
        /// <remarks> 지정한 String 을 Encrypt 합니다.</remarks>
        public static string EncryptString(string str, string key)
        {
            byte[] plaintext = Encoding.UTF8.GetBytes(str);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(key);
            des.Key = ResizeBytesArray(bytes, des.Key.Length);
            des.IV = ResizeBytesArray(bytes, des.IV.Length);
            MemoryStream ms = new MemoryStream();
            ICryptoTransform desencrypt = des.CreateEncryptor();
            CryptoStream cryptostream = new CryptoStream(ms, desencrypt, CryptoStreamMode.Write);
            cryptostream.Write(plaintext, 0, plaintext.Length);
            cryptostream.FlushFinalBlock();

            byte[] ret = ms.ToArray();

            cryptostream.Close();
            ms.Close();
            return Convert.ToBase64String(ret);
        }

        /// <summary> 지정한 String 을 Decrypt 합니다.</summary>
        /// <param name="str">문자열</param>
        /// <param name="key">비밀키</param>
        /// <returns>복호화된 문자열</returns>
        /// <remarks> 지정한 String 을 Decrypt 합니다.</remarks>
        public static string DecryptString(string str, string key)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(key);
            des.Key = ResizeBytesArray(bytes, des.Key.Length);
            des.IV = ResizeBytesArray(bytes, des.IV.Length);
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(str));
            ICryptoTransform desdecrypt = des.CreateDecryptor();
            CryptoStream cryptostream = new CryptoStream(ms, desdecrypt, CryptoStreamMode.Read);
            StreamReader reader = new StreamReader(cryptostream, Encoding.UTF8);

            string ret = reader.ReadToEnd();

            reader.Close();
            cryptostream.Close();
            ms.Close();
            return ret;
        }

        private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
        {
            byte[] newBytes = new byte[newSize];
            if (bytes.Length <= newSize)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[i] = bytes[i];
                }
            }
            else
            {
                int pos = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[pos++] ^= bytes[i];
                    if (pos >= newBytes.Length)
                        pos = 0;
                }
            }
            return newBytes;
        }
    }
}
