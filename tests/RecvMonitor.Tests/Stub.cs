using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RecvMonitor.Tests
{
    /// <summary>
    /// Runs the receiver's stand-in (stubs/receiver.sh) on a pty link and pumps the test thread.
    /// </summary>
    internal sealed class Receiver : IDisposable
    {
        public static readonly string StubDir = FindStubs();
        private readonly Process process;
        private readonly string link;
        private readonly string framesFile = Path.GetTempFileName();

        public Receiver(string link, string type, params string[] frames)
        {
            this.link = link;
            File.WriteAllLines(framesFile, frames);
            // setsid: the stand-in and its socat child form one group that Dispose ends.
            process = Process.Start(new ProcessStartInfo("setsid",
                "bash " + Path.Combine(StubDir, "receiver.sh") + " " + link + " " + type + " " + framesFile)
            { UseShellExecute = false });
            Assert(() => File.Exists(link), "the stand-in made no port at " + link);
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM -- -" + process.Id).WaitForExit();
            process.WaitForExit();
            File.Delete(link);
            File.Delete(framesFile);
        }

        /// <summary>Processes window messages until the condition holds; fails after 10 s.</summary>
        public static void Assert(Func<bool> condition, string message)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Xunit.Assert.True(DateTime.Now < end, message);
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static string FindStubs()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return Path.Combine(dir, "stubs");
        }
    }

    /// <summary>
    /// Closes every dialog that opens over the given form, and keeps "title: message" of each
    /// (Mono's MessageBox form holds its message in the field msgbox_text).
    /// </summary>
    internal sealed class DialogCloser : IDisposable
    {
        public readonly List<string> Shown = new List<string>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };

        public DialogCloser(Form owner)
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.OfType<Form>().ToList())
                {
                    if (f != owner && f.Visible)
                    {
                        var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        Shown.Add(f.Text + ": " + (text == null ? "" : text.GetValue(f)));
                        f.Close();
                    }
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
