/*
 * Keeps the chosen receiver name and the readings from the last frame. GetTypeID turns TypeName
 * into an MCType. SetData cuts an undelimited frame into 16-character records and writes them into
 * the MAX_DATA MeasData objects that the constructor creates once. Those objects are reused for
 * every frame, so readers must check Available to know which slots belong to the current frame.
 */
using System;
using System.Globalization;

namespace QCClassLibrary
{
    //==========================================
    //QCComFormatクラス（受信機のデータ形式）
    //==========================================
    public class QCComFormat
    {
        public const int MAX_DATA = 8;          // 1フレームの最大測定値数
        /// <summary>
        /// Each record has a two-digit ID, a cancel flag, a battery flag and a 12-character value.
        /// </summary>
        private const int DATA_LEN = 16;        // 測定値1件の文字数

        /// <summary>
        /// 受信機の種類
        /// </summary>
        public enum MCType
        {
            None,
            DR200mini,
            DR200mini_V,
            DR200mini_M,
            DR200,
            DR,
            DR_19200,
            DR_38400,
            DR_57600,
            DR_115200,
            UWR,
            MWR
        }

        /// <summary>
        /// 測定値1件
        /// </summary>
        public class MeasData
        {
            public int ID;              // ゲージID
            public double Value;        // 測定値
            public bool Cancel;         // キャンセル
            public bool Battery;        // バッテリー残量低下
            public bool Available;      // 有効なデータ
        }

        /// <summary>
        /// 受信機のアドレス
        /// </summary>
        public class IDRangeData
        {
            public int RecvNo = 1;      // 受信機番号
        }

        public string TypeName = "";                            // 受信機名（画面の受信機リスト）
        /// <summary>
        /// Filled in the constructor, so no element is null afterwards.
        /// </summary>
        public MeasData[] Data = new MeasData[MAX_DATA];        // 測定値
        public IDRangeData IDRange = new IDRangeData();

        public QCComFormat()
        {
            for (int i = 0; i < MAX_DATA; i++)
            {
                Data[i] = new MeasData();
            }
        }

        /// <summary>
        /// 受信機名より受信機の種類を取得します
        /// </summary>
        public MCType GetTypeID()
        {
            // The match is exact and case-sensitive. Any other name gives None, and DR200mini_V,
            // DR200mini_M, DR200, UWR and MWR are never returned here.
            switch (TypeName)
            {
                case "DR-200mini (V-Format)":
                    return MCType.DR200mini;
                case "DR Series":
                    return MCType.DR;
                case "DR Series_19200bps":
                    return MCType.DR_19200;
                case "DR Series_38400bps":
                    return MCType.DR_38400;
                case "DR Series_57600bps":
                    return MCType.DR_57600;
                case "DR Series_115200bps":
                    return MCType.DR_115200;
                default:
                    return MCType.None;
            }
        }

        /// <summary>
        /// 1フレーム（デリミタなし）を測定値に展開します
        /// </summary>
        /// <returns>全件解析できたらtrue</returns>
        public bool SetData(string frame)
        {
            foreach (MeasData d in Data)
            {
                // Cleared first so that a frame that fails to parse leaves no slot marked
                // Available.
                d.Available = false;
            }
            int count = frame.Length / DATA_LEN;
            // A 48-character frame gives count 3. Twenty characters leave a remainder of 4, and
            // 144 characters give 9, which is over MAX_DATA; both return false. An empty frame
            // gives 0, and a null frame throws here after the slots are cleared.
            if (count == 0 || count > MAX_DATA || frame.Length % DATA_LEN != 0)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                // ID(2) キャンセル(1) バッテリー(1) 測定値(12)
                string item = frame.Substring(i * DATA_LEN, DATA_LEN);
                int id;
                double value;
                // NumberStyles.None requires two plain digits for the ID. The Float style accepts
                // padding, a sign and a decimal point. For "0100   +0001.500" this gives ID 1,
                // cancel '0', battery '0' and value 1.5. If a later record fails, earlier slots
                // keep the values already written but stay unavailable.
                if (!int.TryParse(item.Substring(0, 2), NumberStyles.None, CultureInfo.InvariantCulture, out id)
                    || !IsFlag(item[2]) || !IsFlag(item[3])
                    || !double.TryParse(item.Substring(4), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return false;
                }
                Data[i].ID = id;
                Data[i].Cancel = item[2] == '1';
                Data[i].Battery = item[3] == '1';
                Data[i].Value = value;
            }
            // 全件解析できてから有効にします
            for (int i = 0; i < count; i++)
            {
                Data[i].Available = true;
            }
            return true;
        }

        private static bool IsFlag(char c)
        {
            return c == '0' || c == '1';
        }
    }
}
