/*
 * Stores settings and looks up translated text. The constructor points a QCXMLClass at appName.xml
 * in the program folder and creates that file with an empty root if it is missing. Every setting
 * is read and written under the "System" section through that object. The message and item tables
 * hold four translations per number, and LangMode selects the column, so it must stay between 0
 * and 3.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace QCClassLibrary
{
    //==========================================
    //QCDataClassクラス
    //==========================================
    public class QCDataClass
    {
        private const string SYSTEM_NODE = "System";     // 設定値のセクション名

        // メッセージ（日本語、英語、中国語、韓国語の順）
        private static readonly Dictionary<int, string[]> msgCont = new Dictionary<int, string[]>
        {
            { 39, new string[] { "シリアルポートをオープンできませんでした。", "The serial port could not be opened.", "无法打开串口。", "시리얼 포트를 열 수 없습니다." } },
            { 52, new string[] { "ゲージのバッテリー残量が少なくなっています。", "The gauge's battery is low.", "量具的电池电量不足。", "게이지의 배터리가 부족합니다." } },
            { 79, new string[] { "COMポートまたは受信機の設定ができませんでした。", "The COM port or receiver settings could not be applied.", "无法设置COM端口或接收器。", "COM 포트 또는 수신기를 설정할 수 없습니다." } },
        };

        // 項目名（日本語、英語、中国語、韓国語の順）
        private static readonly Dictionary<int, string[]> itemCont = new Dictionary<int, string[]>
        {
            { 9, new string[] { "警告", "Warning", "警告", "경고" } },
            { 10, new string[] { "エラー", "Error", "错误", "오류" } },
        };

        private QCXMLClass xml;             // 設定XMLファイル

        /// <summary>
        /// 言語モード（0:日本語、1:英語、2:中国語、3:韓国語）
        /// </summary>
        public int LangMode;

        //==========================================
        //コンストラクタ
        //==========================================
        public QCDataClass(string appName)
        {
            // 設定値はアプリケーションディレクトリ内の「appName.xml」に保存します
            xml = new QCXMLClass();
            // The file name depends only on appName, so two instances with the same name share one
            // file and see each other's saved values.
            xml.XMLFileName = Path.Combine(Application.StartupPath, appName + ".xml");
            // XmlStrWriteは既存のファイルにしか書き込まないので、空のルート要素で作成します
            if (!File.Exists(xml.XMLFileName))
            {
                File.WriteAllText(xml.XMLFileName, "<Settings />");
            }
        }

        /// <summary>
        /// 設定値（数字）を取得します。未保存なら既定値を返します
        /// </summary>
        public int GetSystemDataInt(string name, int defaultValue)
        {
            string value = xml.XmlStrRead(SYSTEM_NODE, name);
            // An empty string counts as not saved, so a stored empty value also gives the default.
            // A non-numeric stored value becomes 0, because QCToInt32 returns 0 for bad text.
            if (value == "")
            {
                return defaultValue;
            }
            return ConvLibrary.QCToInt32(value);
        }

        /// <summary>
        /// 設定値（数字）を保存します
        /// </summary>
        public void SetSystemDataInt(string name, int value)
        {
            // Written straight to the XML file; there is no cached copy to flush.
            xml.XmlIntWrite(SYSTEM_NODE, name, value);
        }

        /// <summary>
        /// メッセージを言語モードの言語で取得します
        /// </summary>
        public string getMsgCont(int no)
        {
            return GetCont(msgCont, no);
        }

        /// <summary>
        /// 項目名を言語モードの言語で取得します
        /// </summary>
        public string getItemCont(int no)
        {
            return GetCont(itemCont, no);
        }

        /// <summary>
        /// An unknown number gives "". A known number with LangMode outside 0–3 throws
        /// IndexOutOfRangeException. Example: LangMode 1 and number 39 give "The serial port could
        /// not be opened."
        /// </summary>
        private string GetCont(Dictionary<int, string[]> cont, int no)
        {
            string[] texts;
            if (!cont.TryGetValue(no, out texts))
            {
                return "";
            }
            return texts[LangMode];
        }

        //==========================================
        //プロパティ
        //==========================================
        /// <summary>
        /// COMポート名
        /// </summary>
        public string ComPort_NAME
        {
            get
            {
                // Gives "" when nothing has been saved yet.
                return xml.XmlStrRead(SYSTEM_NODE, "ComPort_NAME");
            }
            set
            {
                xml.XmlStrWrite(SYSTEM_NODE, "ComPort_NAME", value);
            }
        }

        /// <summary>
        /// 受信機名
        /// </summary>
        public string ComPort_EQUNAME
        {
            get
            {
                return xml.XmlStrRead(SYSTEM_NODE, "ComPort_EQUNAME");
            }
            set
            {
                xml.XmlStrWrite(SYSTEM_NODE, "ComPort_EQUNAME", value);
            }
        }

        /// <summary>
        /// 通信設定ファイルのフォルダ
        /// </summary>
        public string ComSetFolder
        {
            get
            {
                // Not stored in the settings; it always follows the program folder.
                return Application.StartupPath;
            }
        }
    }
}
