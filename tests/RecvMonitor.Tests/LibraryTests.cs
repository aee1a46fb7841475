/*
 * xUnit tests for ConvLibrary conversions, QCXMLClass, QCDataClass and RSTranSetXml. xUnit makes a
 * new instance for each test. The constructor gives each test a fresh temp folder and removes
 * QCTest.xml from the program folder, because QCDataClass always writes there. Dispose removes
 * both again, so saved values cannot carry over between tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QCClassLibrary;
using Xunit;

namespace RecvMonitor.Tests
{
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// A Guid in the folder name keeps parallel or leftover runs apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "qc_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The same path that QCDataClass("QCTest") builds.
        /// </summary>
        private readonly string settings = Path.Combine(Application.StartupPath, "QCTest.xml");

        public LibraryTests()
        {
            Directory.CreateDirectory(dir);
            // File.Delete does nothing when the file is missing. Starting without the file makes
            // GetSystemDataInt return its defaults.
            File.Delete(settings);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            File.Delete(settings);
        }

        [Fact]
        public void ConversionsGiveZeroOrEmptyForNullAndBadInput()
        {
            Assert.Equal("", ConvLibrary.QCToString(null));
            Assert.Equal("12", ConvLibrary.QCToString(12));
            // 40000 is beyond the Int16 range, and the expected result is 0 rather than an
            // exception.
            Assert.Equal(0, ConvLibrary.QCToInt16("40000"));
            Assert.Equal(-7, ConvLibrary.QCToInt16("-7"));
            Assert.Equal(0, ConvLibrary.QCToInt32("x"));
            Assert.Equal(0, ConvLibrary.QCToInt32(""));
            // Grouping commas and surrounding spaces are expected to be accepted.
            Assert.Equal(1234, ConvLibrary.QCStrToInt("1,234"));
            Assert.Equal(-5, ConvLibrary.QCStrToInt(" -5 "));
            Assert.Equal(0, ConvLibrary.QCToDouble(null));
            Assert.Equal(0, ConvLibrary.QCToDouble("abc"));
        }

        [Fact]
        public void DateAndTimeStrings()
        {
            DateTime t = new DateTime(2026, 12, 13, 9, 5, 0);
            // Expected values come from t.ToString and ToShortDateString, so the test holds under
            // any current culture. Only the time part is a fixed 24-hour "HH:mm", so 9:05 shows as
            // "09:05".
            Assert.True(ConvLibrary.QCDateTimeChk(t.ToString()));
            Assert.False(ConvLibrary.QCDateTimeChk("not a date"));
            Assert.Equal(t.ToShortDateString() + " 09:05", ConvLibrary.QCToDateTimeString(t));
            Assert.Equal(t.ToShortDateString(), ConvLibrary.QCToDateString(t.ToString()));
            Assert.Equal("09:05", ConvLibrary.QCToTimeString(t));
            // Text that is not a date gives "" instead of throwing.
            Assert.Equal("", ConvLibrary.QCToDateTimeString("x"));
            Assert.Equal("", ConvLibrary.QCToDateString(null));
            Assert.Equal("", ConvLibrary.QCToTimeString("x"));
        }

        [Fact]
        public void QCGetFileNameCutsOnlyTheGivenFolder()
        {
            // The upper-cased full path against the relative dir checks that folder matching
            // ignores case and accepts a relative folder.
            string file = Path.Combine(Path.GetFullPath(dir).ToUpper(), "a.txt");
            Assert.Equal("a.txt", ConvLibrary.QCGetFileName(file, dir));
            Assert.Equal("a.txt", ConvLibrary.QCGetFileName(file, dir + Path.DirectorySeparatorChar));
            // A path outside the folder is returned unchanged.
            Assert.Equal("/other/a.txt", ConvLibrary.QCGetFileName("/other/a.txt", dir));
            Assert.Equal("", ConvLibrary.QCGetFileName("", dir));
        }

        [Fact]
        public void EncryptStringRoundTripsOnlyWithTheSameKey()
        {
            string secret = ConvLibrary.EncryptString("測定値 1.5", "key");
            Assert.NotEqual("測定値 1.5", secret);
            Assert.Equal("測定値 1.5", ConvLibrary.DecryptString(secret, "key"));
            // A key longer than DES's 8 bytes is folded into it, so it still decrypts.
            string longKey = ConvLibrary.EncryptString("x", "a key longer than eight");
            Assert.Equal("x", ConvLibrary.DecryptString(longKey, "a key longer than eight"));
            // A wrong key must fail with some exception rather than return altered text.
            Assert.ThrowsAny<Exception>(() => ConvLibrary.DecryptString(secret, "other"));
        }

        [Fact]
        public void ImageToByteArrayAndBack()
        {
            // A 3×2 bitmap with one red pixel checks that the round trip keeps the size and the
            // exact ARGB of a pixel.
            using (var bmp = new Bitmap(3, 2))
            {
                bmp.SetPixel(1, 1, Color.Red);
                byte[] bytes = ConvLibrary.ImageToByteArray(bmp);
                using (var img = (Bitmap)ConvLibrary.ByteArrayToImage(bytes))
                {
                    Assert.Equal(new Size(3, 2), img.Size);
                    Assert.Equal(Color.Red.ToArgb(), img.GetPixel(1, 1).ToArgb());
                }
            }
        }

        [Fact]
        public void QCXMLClassWritesAndReadsBySectionAndTag()
        {
            var xml = new QCXMLClass { XMLFileName = Path.Combine(dir, "s.xml") };
            // Before the file exists, writing returns false and reading gives "".
            Assert.False(xml.XmlStrWrite("A", "T", "v"));
            Assert.Equal("", xml.XmlStrRead("A", "T"));
            File.WriteAllText(xml.XMLFileName, "<root />");
            Assert.True(xml.XmlStrWrite("A", "T", "a1"));
            // The same tag under sections A and B is stored separately, and writing A again at 676
            // overwrites instead of adding a second entry.
            Assert.True(xml.XmlIntWrite("B", "T", 42));
            Assert.True(xml.XmlStrWrite("A", "T", "a2"));
            Assert.Equal("a2", xml.XmlStrRead("A", "T"));
            Assert.Equal(42, xml.XmlIntRead("B", "T"));
            // XmlIntRead of the text "a2" gives 0.
            Assert.Equal(0, xml.XmlIntRead("A", "T"));
            Assert.Equal("", xml.XmlStrRead("C", "T"));
        }

        [Fact]
        public void QCDataClassKeepsSettingsInTheProgramFolder()
        {
            // The first instance sees the default 7. The second instance reads from the file,
            // which proves the values went to disk and not just into object state.
            var data = new QCDataClass("QCTest");
            Assert.Equal(7, data.GetSystemDataInt("DSP_X", 7));
            data.SetSystemDataInt("DSP_X", 0);
            data.ComPort_NAME = "COM3";
            data.ComPort_EQUNAME = "DR Series";
            var again = new QCDataClass("QCTest");
            Assert.Equal(0, again.GetSystemDataInt("DSP_X", 7));
            Assert.Equal("COM3", again.ComPort_NAME);
            Assert.Equal("DR Series", again.ComPort_EQUNAME);
            Assert.Equal(Application.StartupPath, again.ComSetFolder);
        }

        [Fact]
        public void MessagesFollowLangMode()
        {
            var data = new QCDataClass("QCTest");
            // Column 1 is English, 0 is Japanese and 3 is Korean.
            data.LangMode = 1;
            Assert.Equal("The serial port could not be opened.", data.getMsgCont(39));
            Assert.Equal("Error", data.getItemCont(10));
            data.LangMode = 0;
            Assert.Equal("警告", data.getItemCont(9));
            data.LangMode = 3;
            Assert.Equal("게이지의 배터리가 부족합니다.", data.getMsgCont(52));
            Assert.NotEqual("", data.getMsgCont(79));
            Assert.Equal("", data.getMsgCont(1));
            // Number 39 exists only in the message table, so asking for it as an item gives "".
            Assert.Equal("", data.getItemCont(39));
        }

        [Fact]
        public void RSTranSetXmlKeepsRowsThroughTheListFile()
        {
            var list = new RSTranSetXml(new QCDataClass("QCTest"));
            // Backslashes are turned into '/' so the comparison holds where Path.Combine joins
            // with '/'.
            Assert.Equal(Path.Combine(Application.StartupPath, "T2_RSTranSet.xml"), list.FileName.Replace('\\', '/'));
            // Redirected to the temp folder before Create so the program folder is left untouched.
            list.FileName = Path.Combine(dir, "T2_RSTranSet.xml");
            list.Create();
            Assert.True(File.Exists(list.FileName));
            list.NewRow();
            // An apostrophe in the name checks that quote characters in row names survive saving
            // and lookup.
            list.TypeName = "O'Brien";
            list.AddRow();
            // PutData adds a row "DR" with a CBPS code of 4; after the delete, that row is the
            // only one left.
            Assert.True(list.PutData("DR", RSTranSetXml.INIT_DATA.Replace("#CBPS#1", "#CBPS#4")));
            // Reloads from the file, so the asserts below check what was saved, not what is in
            // memory.
            list.Reread();

            string data = null;
            Assert.True(list.GetData("O'Brien", ref data));
            // A row added through NewRow and AddRow is expected to hold INIT_DATA.
            Assert.Equal(RSTranSetXml.INIT_DATA, data);
            Assert.False(list.GetData("missing", ref data));
            Assert.True(list.GetData("DR", ref data));
            Assert.Equal("4", list.GetItem("#CBPS#", "?"));
            // An empty result here, against "?" for #NONE#, shows #MMW1# is present in the data
            // with an empty value.
            Assert.Equal("", list.GetItem("#MMW1#", "?"));
            Assert.Equal("?", list.GetItem("#NONE#", "?"));

            list.Delete("O'Brien");
            Assert.True(list.IsChanged);
            // The row is gone after Reread, so Delete also saves to the file.
            list.Reread();
            Assert.Null(list.FindRow("O'Brien"));
            Assert.Equal(1, list.Rows.Count);
        }

        [Fact]
        public void RSTranSetXmlGetStringShowsSettingsAsText()
        {
            var list = new RSTranSetXml(new QCDataClass("QCTest")) { FileName = Path.Combine(dir, "l.xml") };
            list.Create();
            // With no rows, the default "d" comes back.
            Assert.Equal("d", list.GetString("#CBPS#", "d"));
            list.PutData("A", RSTranSetXml.INIT_DATA.Replace("#CDEL#0", "#CDEL#2").Replace("#FDTN#1", "#FDTN#2"));
            Assert.Equal("2400", list.GetString("#CBPS#", "d"));
            Assert.Equal("なし", list.GetString("#CPAR#", "d"));
            Assert.Equal("5", list.GetString("#TSLP#", "d"));
            Assert.Equal("CR+LF", list.GetString("#CDEL#", "d"));
            // This data shows "有" for #IADD#, but INIT_DATA shows "-" at 760; the only differences
            // are the edited CDEL and FDTN codes.
            Assert.Equal("有", list.GetString("#IADD#", "d"));
            Assert.Equal("正数値", list.GetString("#IRAN#", "d"));
            Assert.Equal("無効", list.GetString("#CEFF#", "d"));
            // #CLEN# has no display text, so the default is returned.
            Assert.Equal("d", list.GetString("#CLEN#", "d"));
            list.PutData("A", RSTranSetXml.INIT_DATA);
            Assert.Equal("-", list.GetString("#IADD#", "d"));
            // With a row holding only two items, code 9 for #CBPS# gives "", and #IADD# throws
            // FormatException.
            list.PutData("A", "#CBPS#9#IADD#0");
            Assert.Equal("", list.GetString("#CBPS#", "d"));
            Assert.Throws<FormatException>(() => list.GetString("#IADD#", "d"));
        }
    }
}
