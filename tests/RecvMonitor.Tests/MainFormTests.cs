/*
 * UI tests that build MainForm under a chosen thread culture, find controls by name and click
 * them. Each instance saves the thread's cultures and deletes RecvMonitor.xml before and after, so
 * the port, receiver and window position saved by one test cannot reach another. The serial tests
 * wrap the form in Receiver and DialogCloser scopes and compare dialogs.Shown with
 * caption-then-message strings.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QCClassLibrary;
using Xunit;

namespace RecvMonitor.Tests
{
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Captured at construction so Dispose can restore them after Open changes them.
        /// </summary>
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// The file that QCDataClass("RecvMonitor") writes, as used again at 866.
        /// </summary>
        private readonly string settings = Path.Combine(Application.StartupPath, "RecvMonitor.xml");

        public MainFormTests()
        {
            File.Delete(settings);
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            File.Delete(settings);
        }

        private static MainForm Open(string cultureName)
        {
            // Set before the form is created because the tests expect its texts in this culture's
            // language.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureName);
            var form = new MainForm();
            form.Show();
            // Lets queued window messages run before the test reads the form.
            Application.DoEvents();
            return form;
        }

        private static T Get<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too. Single throws if the name is missing or appears twice.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Select(Form form, string port, string receiver)
        {
            Get<ComboBox>(form, "cbxComName1").Text = port;
            Get<ComboBox>(form, "cbxComRecver1").Text = receiver;
        }

        /// <summary>Selects port and receiver, presses Start/Stop and returns its new label.</summary>
        private static string PressStart(Form form, string port, string receiver)
        {
            Select(form, port, receiver);
            var exec = Get<Button>(form, "btnExec");
            // The click handler runs at once. The label reads Stop when the port opened and Start
            // when it did not.
            exec.PerformClick();
            return exec.Text;
        }

        [Fact]
        public void StartOpensInTheThreadsLanguageWithPortsAndReceivers()
        {
            using (var form = Open("ja-JP"))
            {
                Assert.Equal("受信モニター", form.Text);
                Assert.Equal(new[] { "開始", "終了", "測定値" }, new[] { Get<Button>(form, "btnExec").Text, Get<Button>(form, "btnExit").Text, Get<TabPage>(form, "tabDisplay1").Text });
                var ports = Get<ComboBox>(form, "cbxComName1").Items.Cast<string>().ToArray();
                Assert.Equal(new[] { "", "COM1" }, ports.Take(2));
                Assert.Equal("COM30", ports.Last());
                // A blank entry, then COM1 to COM30, gives 31 items.
                Assert.Equal(31, ports.Length);
                Assert.Equal(6, Get<ComboBox>(form, "cbxComRecver1").Items.Count);
            }
            using (var form = Open("en-US"))
            {
                Assert.Equal("Receive Monitor", form.Text);
                Assert.Equal(new[] { "Start", "Exit", "Readings" }, new[] { Get<Button>(form, "btnExec").Text, Get<Button>(form, "btnExit").Text, Get<TabPage>(form, "tabDisplay1").Text });
            }
        }

        [Fact]
        public void ExitSavesPortReceiverAndPositionForTheNextStart()
        {
            using (var form = Open("en-US"))
            {
                Select(form, "COM5", "DR Series_38400bps");
                form.Location = new Point(40, 30);
                Get<Button>(form, "btnExit").PerformClick();
                // Exit closes and disposes the form, and the saved values are checked by building
                // a new one.
                Assert.True(form.IsDisposed);
            }
            using (var form = Open("en-US"))
            {
                Assert.Equal("COM5", Get<ComboBox>(form, "cbxComName1").Text);
                Assert.Equal("DR Series_38400bps", Get<ComboBox>(form, "cbxComRecver1").Text);
                Assert.Equal(new Point(40, 30), form.Location);
            }
            // A saved position off the screen puts the window in the middle.
            new QCDataClass("RecvMonitor").SetSystemDataInt("DSP_X", Screen.PrimaryScreen.Bounds.Width);
            using (var form = Open("en-US"))
            {
                Assert.Equal((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, form.Left);
            }
        }

        [Fact]
        public void StartShowsReadingsAndRawFramesThenStopClosesThePort()
        {
            string link = Path.Combine(Environment.CurrentDirectory, "COM29");
            // The records are: ID 1, 1.5, no flags; then one 32-character frame with two records,
            // ID 2 cancelled at -2.25 and ID 3 with low battery at 3.0; then ID 4 with low battery
            // at 4.0. These flags give the ON columns expected below.
            using (new Receiver(link, "dr", "0100   +0001.500", "0210   -0002.2500301   +0003.000", "0401   +0004.000"))
            using (var form = Open("en-US"))
            using (var dialogs = new DialogCloser(form))
            {
                Assert.Equal("Stop", PressStart(form, "COM29", "DR Series"));
                var readings = Get<RichTextBox>(form, "rtbxMessage");
                var raw = Get<RichTextBox>(form, "rtbxMessage2");
                Receiver.Assert(() => raw.Lines.Length > 4, "four readings");
                Assert.Equal(new[]
                {
                    "   1           1.5         OFF         OFF",
                    "   2        - 2.25         ON          OFF",
                    "   3           3.0         OFF         ON ",
                    "   4           4.0         OFF         ON ",
                    "",
                }, readings.Lines);
                // The raw view numbers each line, shows CR and LF as [CR][LF] and ends with a time
                // stamp to the millisecond.
                Assert.Matches(@"^    1   0100   \+0001\.500\[CR\]\[LF\]   \d\d:\d\d:\d\d:\d{3}$", raw.Lines[0]);
                Assert.StartsWith("    3   0210   -0002.2500301   +0003.000[CR][LF] ", raw.Lines[2]);
                // Only the first reading of a frame warns of a low battery.
                Assert.Equal(new[] { "Warning: The gauge's battery is low." }, dialogs.Shown);

                Assert.Equal("Start", PressStart(form, "COM29", "DR Series"));
                // Reflection reads the private port field to check that Stop really closed it.
                var port = (QCSerialPort)typeof(MainForm).GetField("qcMeasCom", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Assert.False(port.IsOpen);
            }
        }

        [Fact]
        public void APortThatCannotBeOpenedShowsTheErrorDialog()
        {
            using (var form = Open("en-US"))
            using (var dialogs = new DialogCloser(form))
            {
                // Nothing answers on COM28, so opening fails, the label stays Start and exactly
                // one error dialog appears.
                Assert.Equal("Start", PressStart(form, "COM28", "DR Series"));
                Assert.Single(dialogs.Shown);
                Assert.StartsWith("Error: The serial port could not be opened.", dialogs.Shown[0]);

                // No port selected: the settings fail (79), and no port is opened.
                dialogs.Shown.Clear();
                // An empty port name fails before any open, so the message is number 79 instead of
                // 39.
                Assert.Equal("Start", PressStart(form, "", "DR Series"));
                Assert.StartsWith("Error: The COM port or receiver settings could not be applied.", dialogs.Shown.Single());
            }
        }

        [Fact]
        public void DR200miniThatDoesNotAnswerShowsTheErrorDialog()
        {
            string link = Path.Combine(Environment.CurrentDirectory, "COM27");
            using (new Receiver(link, "dr"))
            using (var form = Open("en-US"))
            using (var dialogs = new DialogCloser(form))
            {
                // This Receiver is given no readings, and with the DR-200mini setting the start
                // ends with error 39.
                Assert.Equal("Start", PressStart(form, "COM27", "DR-200mini (V-Format)"));
                Assert.StartsWith("Error: The serial port could not be opened.", dialogs.Shown.Single());
            }
        }

        [Fact]
        public void CopyTakesTheSelectedTabAndClearEmptiesBoth()
        {
            using (var form = Open("en-US"))
            {
                var copy = Get<Button>(form, "btnCopy");
                // The clipboard is seeded so the test can show that Copy with an empty view leaves
                // it alone.
                Clipboard.SetText("before");
                copy.PerformClick();
                Assert.Equal("before", Clipboard.GetText());

                // The first argument goes to the readings view and the second to the raw view.
                // Copy adds a "\n" after the reading, and the raw frame gets its line number and
                // [CR][LF] marks.
                form.AddMonitor("   1   1.5", "0100   +0001.500\r\n");
                copy.PerformClick();
                Assert.Equal("   1   1.5\n", Clipboard.GetText());
                Get<TabControl>(form, "tabControlMonitor").SelectedIndex = 1;
                copy.PerformClick();
                Assert.StartsWith("    1   0100   +0001.500[CR][LF]", Clipboard.GetText());

                Get<Button>(form, "btnClear").PerformClick();
                Assert.Equal("", Get<RichTextBox>(form, "rtbxMessage").Text);
                Assert.Equal("", Get<RichTextBox>(form, "rtbxMessage2").Text);
                form.AddMonitor("x", "y");
                // After Clear, numbering in the raw view starts again at 1.
                Assert.StartsWith("    1   y", Get<RichTextBox>(form, "rtbxMessage2").Text);
            }
        }

        [Fact]
        public void LangSetFormReturnsTheChoiceAndChangeLanguageAppliesIt()
        {
            using (var dialog = new LangSetForm())
            {
                // Setting 2 checks the Chinese button before the dialog is shown.
                dialog.LangMode = 2;
                Assert.Equal(2, dialog.LangMode);
                // The Shown handler picks Korean and presses OK, so ShowDialog returns without
                // user input and LangMode reads 3.
                dialog.Shown += (s, e) =>
                {
                    dialog.Controls.OfType<RadioButton>().Single(r => r.Text == "한국어").Checked = true;
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                Assert.Equal(3, dialog.LangMode);
                dialog.EnglishMode = true;
                // The labels come back in Controls.Add order.
                Assert.Equal(new[] { "Japanese", "English", "Chinese", "Korean" }, dialog.Controls.OfType<RadioButton>().Select(r => r.Text));
            }
            using (var form = Open("en-US"))
            {
                MethodInfo change = typeof(MainForm).GetMethod("ChangeLanguage", BindingFlags.NonPublic | BindingFlags.Instance);
                // The private ChangeLanguage is called with the form, a null second argument and
                // the target culture.
                change.Invoke(form, new object[] { form, null, new CultureInfo("ko") });
                Assert.Equal("수신 모니터", form.Text);
                Assert.Equal("종료", Get<Button>(form, "btnExit").Text);
                Assert.Equal("배터리", Get<Label>(form, "lblBattery").Text);
                change.Invoke(form, new object[] { form, null, new CultureInfo("zh-CN") });
                Assert.Equal("接收数据", Get<TabPage>(form, "tabDisplay2").Text);
                change.Invoke(form, new object[] { form, null, new CultureInfo("ja") });
                Assert.Equal("終了", Get<Button>(form, "btnExit").Text);
                // After switching through Korean and Chinese back to Japanese, the Exit button is
                // expected at (468, 10).
                Assert.Equal(new Point(468, 10), Get<Button>(form, "btnExit").Location);
            }
        }
    }
}
