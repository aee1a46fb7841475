/*
 * Exercises QCComFormat's receiver-type lookup and reading parser, then QCSerialPort's framing
 * against a script that Receiver runs on a temporary pty link. Parser tests pass strings straight
 * to SetData and read the Data slots. Port tests attach Receive's handler before Open, then pump
 * window messages with Receiver.Assert until the expected frames have arrived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QCClassLibrary;
using Xunit;

namespace RecvMonitor.Tests
{
    public class ReceiverTests
    {
        [Fact]
        public void GetTypeIDMapsTheReceiverListAndNothingElse()
        {
            var format = new QCComFormat();
            var expected = new Dictionary<string, QCComFormat.MCType>
            {
                { "DR-200mini (V-Format)", QCComFormat.MCType.DR200mini },
                { "DR Series", QCComFormat.MCType.DR },
                { "DR Series_19200bps", QCComFormat.MCType.DR_19200 },
                { "DR Series_38400bps", QCComFormat.MCType.DR_38400 },
                { "DR Series_57600bps", QCComFormat.MCType.DR_57600 },
                { "DR Series_115200bps", QCComFormat.MCType.DR_115200 },
                { "DR Series_9600bps", QCComFormat.MCType.None },
            };
            // Each name is set on TypeName before GetTypeID is called, so the lookup goes by the
            // current name; the 9600 bps name is not in the list and maps to None.
            foreach (var pair in expected)
            {
                format.TypeName = pair.Key;
                Assert.Equal(pair.Value, format.GetTypeID());
            }
        }

        [Fact]
        public void SetDataFillsOneSlotPerReading()
        {
            var format = new QCComFormat();
            // A reading is 16 characters: a two-digit ID, a Cancel flag, a Battery flag, then the
            // value field, so "0510   +0001.500" gives ID 5, Cancel true, Battery false and 1.5.
            Assert.True(format.SetData("0510   +0001.500"));
            Assert.True(format.Data[0].Available);
            Assert.False(format.Data[1].Available);
            Assert.Equal(5, format.Data[0].ID);
            Assert.Equal(1.5, format.Data[0].Value);
            Assert.True(format.Data[0].Cancel);
            Assert.False(format.Data[0].Battery);

            // These 32 characters split into "0100   -0012.345" and "1201 +123456.789", so slot 1
            // gets ID 12 with Battery set, and the sign and decimal point may sit anywhere in the
            // value field.
            Assert.True(format.SetData("0100   -0012.3451201 +123456.789"));
            Assert.Equal(new[] { true, true, false }, new[] { format.Data[0].Available, format.Data[1].Available, format.Data[2].Available });
            Assert.Equal(-12.345, format.Data[0].Value);
            Assert.Equal(12, format.Data[1].ID);
            Assert.Equal(123456.789, format.Data[1].Value);
            Assert.True(format.Data[1].Battery);
        }

        [Theory]
        [InlineData("0100   +0001.50")]         // not a whole reading
        [InlineData("0100   +0001.5000100   x")] // a value that does not parse
        [InlineData("0120   +0001.500")]        // a flag other than 0 or 1
        [InlineData("A100   +0001.500")]        // an ID that is not two digits
        [InlineData("")]
        public void AGarbledFrameLeavesNoSlotAvailable(string frame)
        {
            var format = new QCComFormat();
            // A good two-reading frame is loaded first, so the check below shows that a rejected
            // frame also clears the slots the earlier frame filled.
            format.SetData("0100   +0001.5000200   +0002.500");
            Assert.False(format.SetData(frame));
            Assert.DoesNotContain(format.Data, d => d.Available);
        }

        [Fact]
        public void MoreThanMaxDataReadingsAreRejected()
        {
            var format = new QCComFormat();
            string reading = "0100   +0001.500";
            // Exactly MAX_DATA readings are accepted, and one reading more makes SetData return
            // false.
            Assert.True(format.SetData(string.Concat(System.Linq.Enumerable.Repeat(reading, QCComFormat.MAX_DATA))));
            Assert.False(format.SetData(string.Concat(System.Linq.Enumerable.Repeat(reading, QCComFormat.MAX_DATA + 1))));
        }

        /// <summary>
        /// Returns the list of frames the handler collects and fills values in step with it, so the
        /// two lists have matching indexes.
        /// </summary>
        private static List<string> Receive(QCSerialPort port, List<double> values)
        {
            var frames = new List<string>();
            port.RecvMesData += (sender, index, mesData) =>
            {
                lock (frames)
                {
                    frames.Add(mesData);
                    // Data[0] is read inside the handler because the next frame replaces the
                    // slots; a frame that SetData rejects is recorded as NaN.
                    values.Add(port.ComFormat.Data[0].Available ? port.ComFormat.Data[0].Value : double.NaN);
                }
            };
            return frames;
        }

        [Fact]
        public void ACrLfStreamIsSplitIntoFrames()
        {
            // A fresh name in the temp directory keeps runs from clashing over one link, which
            // Receiver creates and deletes on Dispose.
            string link = Path.Combine(Path.GetTempPath(), "COM_crlf_" + Guid.NewGuid().ToString("N"));
            using (new Receiver(link, "dr", "0100   +0001.500", "garbled", "0200   +0002.2500300   -0003.000"))
            using (var port = new QCSerialPort { PortName = link })
            {
                // With CR+LF framing each delivered frame keeps its delimiter, and the garbled
                // line is still raised, giving NaN in values.
                port.SetDelimiter("CR+LF");
                var values = new List<double>();
                var frames = Receive(port, values);
                port.Open();
                // The frames arrive through events, so the test waits by pumping messages for up
                // to 10 s rather than checking straight away.
                Receiver.Assert(() => frames.Count == 3, "three frames");
                Assert.Equal(new[] { "0100   +0001.500\r\n", "garbled\r\n", "0200   +0002.2500300   -0003.000\r\n" }, frames);
                Assert.Equal(new[] { 1.5, double.NaN, 2.25 }, values);
            }
        }

        [Fact]
        public void NONE_16LeavesShortRepliesInThePortAndCuts16Bytes()
        {
            string link = Path.Combine(Path.GetTempPath(), "COM_mini_" + Guid.NewGuid().ToString("N"));
            using (new Receiver(link, "mini", "0100   +0001.500", "0200   -0002.250"))
            using (var port = new QCSerialPort { PortName = link })
            {
                // With NONE_16 readings are cut every 16 bytes with no delimiter, while the 4-byte
                // reply to each query stays in the port for Read.
                port.SetDelimiter("NONE_16");
                var values = new List<double>();
                var frames = Receive(port, values);
                port.Open();
                byte[] buff = new byte[8];
                foreach (string query in new[] { "#?II", "#?IR" })
                {
                    port.Write(query);
                    // Each reply is read before the next query so that the two replies are never
                    // counted together.
                    Receiver.Assert(() => port.BytesToRead == 4, "a 4-byte reply to " + query);
                    Assert.Equal(4, port.Read(buff, 0, 8));
                    Assert.Equal((byte)'$', buff[0]);
                    Assert.Equal((byte)'\r', buff[3]);
                }
                Receiver.Assert(() => frames.Count == 2, "two frames");
                Assert.Equal(new[] { "0100   +0001.500", "0200   -0002.250" }, frames);
                Assert.Equal(new[] { 1.5, -2.25 }, values);
            }
        }
    }
}
