/*
 * A SerialPort that reads on its own background thread, started by Open, instead of using
 * DataReceived. Bytes collect in rcvBuff, and rcvLen counts how many are held. Depending on
 * delimiter, the loop cuts either fixed 16-byte frames or delimiter-ended frames. Each frame is
 * parsed into ComFormat and then passed to RecvMesData on that thread, so handlers run off the UI
 * thread. The Set methods turn text codes into port settings and keep the previous value for any
 * code they don't know.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace QCClassLibrary
{
    //==========================================
    //QCSerialPortクラス（受信機のシリアルポート）
    //==========================================
    public class QCSerialPort : SerialPort
    {
        /// <summary>
        /// This sentinel is stored in delimiter itself to switch the loop into fixed-length mode.
        /// </summary>
        private const string NONE_16 = "NONE_16";      // デリミタなし、16バイトで1フレーム
        private const int FRAME_16 = 16;

        /// <summary>
        /// 1フレーム受信イベント（デリミタを含む受信データ）
        /// </summary>
        public delegate void RecvEventHandler(object sender, int index, string mesData);
        public event RecvEventHandler RecvMesData;

        public int Index;                                   // 受信イベントに渡す番号
        /// <summary>
        /// Shared by RecvLoop and SplitFrames. Bytes from 0 to rcvLen are unprocessed.
        /// </summary>
        public int rcvLen;                                  // 受信バッファ内のバイト数
        public QCComFormat ComFormat = new QCComFormat();   // 受信データ形式

        /// <summary>
        /// CR+LF applies until SetDelimiter picks another code.
        /// </summary>
        private string delimiter = "\r\n";                  // データ終端文字
        private byte[] rcvBuff = new byte[4096];            // 受信バッファ
        private Thread recvThread;                          // 受信スレッド

        public void SetParity(string parity)
        {
            // Any other text, including lower case, leaves Parity as it was.
            switch (parity)
            {
                case "N":
                    Parity = Parity.None;
                    break;
                case "E":
                    Parity = Parity.Even;
                    break;
                case "O":
                    Parity = Parity.Odd;
                    break;
            }
        }

        public void SetStopBits(string stopBits)
        {
            // Only "1" and "2" are mapped; other text keeps the current StopBits.
            switch (stopBits)
            {
                case "1":
                    StopBits = StopBits.One;
                    break;
                case "2":
                    StopBits = StopBits.Two;
                    break;
            }
        }

        public void SetDelimiter(string delim)
        {
            switch (delim)
            {
                case "CR":
                    delimiter = "\r";
                    break;
                case "LF":
                    delimiter = "\n";
                    break;
                case "CR+LF":
                    delimiter = "\r\n";
                    break;
                case NONE_16:
                    delimiter = NONE_16;
                    break;
            }
        }

        /// <summary>
        /// ポートをオープンし、受信スレッドを開始します（MonoではDataReceivedが発生しないため）
        /// </summary>
        public new void Open()
        {
            // If base.Open throws, no thread is started.
            base.Open();
            // Every Open starts a new thread and replaces recvThread. The older thread then fails
            // the loop test and ends.
            recvThread = new Thread(RecvLoop);
            recvThread.IsBackground = true;
            recvThread.Start();
        }

        private void RecvLoop()
        {
            try
            {
                // 再オープン後は新しいスレッドだけが受信します
                while (IsOpen && recvThread == Thread.CurrentThread)
                {
                    // The mode is read again on every pass, not fixed when the port opens.
                    if (delimiter == NONE_16)
                    {
                        // 16バイト揃うまで読まない（DR-200miniの短い応答はポートに残します）
                        if (BytesToRead >= FRAME_16 - rcvLen)
                        {
                            // The loop asks only for the bytes still missing, and a short Read is
                            // completed on later passes. Example: with rcvLen 0 and 20 bytes
                            // waiting, 16 are read and one frame is emitted. The remaining 4 wait
                            // until 12 more arrive.
                            rcvLen += Read(rcvBuff, rcvLen, FRAME_16 - rcvLen);
                            if (rcvLen == FRAME_16)
                            {
                                // An empty delimiter makes OnFrame pass all 16 characters to
                                // SetData.
                                OnFrame(Encoding.ASCII.GetString(rcvBuff, 0, FRAME_16), "");
                                rcvLen = 0;
                            }
                        }
                    }
                    else if (BytesToRead > 0)
                    {
                        // A full buffer with no delimiter discards all 4096 bytes, so the next
                        // frame starts clean.
                        if (rcvLen == rcvBuff.Length)
                        {
                            rcvLen = 0;     // デリミタのないデータが溢れたら捨てます
                        }
                        // Reads only as much as still fits behind the held bytes.
                        rcvLen += Read(rcvBuff, rcvLen, rcvBuff.Length - rcvLen);
                        SplitFrames();
                    }
                    // A 10 ms polling interval stops the loop from spinning while no data is
                    // waiting.
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                // クローズ中の読み込みエラー
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 受信バッファをデリミタで区切ってフレームを取り出します
        /// </summary>
        private void SplitFrames()
        {
            // ASCII gives one character per byte, so string positions equal buffer offsets, which
            // the BlockCopy below depends on.
            string text = Encoding.ASCII.GetString(rcvBuff, 0, rcvLen);
            int start = 0;
            int p;
            // Ordinal search. With CR+LF, "A\r\nB\r\nC" gives the frames "A\r\n" and "B\r\n", and
            // "C" is kept with rcvLen 1.
            while ((p = text.IndexOf(delimiter, start, StringComparison.Ordinal)) >= 0)
            {
                int end = p + delimiter.Length;
                OnFrame(text.Substring(start, end - start), delimiter);
                start = end;
            }
            // 残りを先頭に詰めます
            Buffer.BlockCopy(rcvBuff, start, rcvBuff, 0, rcvLen - start);
            rcvLen -= start;
        }

        private void OnFrame(string frame, string delim)
        {
            // The delimiter is stripped before parsing, but handlers get the raw frame with it.
            // The SetData result is not checked; a frame that fails leaves no slot Available.
            ComFormat.SetData(frame.Substring(0, frame.Length - delim.Length));
            // Null when no handler is attached.
            if (RecvMesData != null)
            {
                RecvMesData(this, Index, frame);
            }
        }
    }
}
