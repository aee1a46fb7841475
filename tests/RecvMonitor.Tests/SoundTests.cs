/*
 * Checks that Sound's play and stop calls reach winmm with the expected file names and flags. The
 * WINMM_LOG variable names a file that gets one line for each call, and the finally block clears
 * the variable and deletes that file.
 */
using System;
using System.IO;
using QCPROMeas;
using Xunit;

namespace RecvMonitor.Tests
{
    public class SoundTests
    {
        [Fact]
        public void PlaySoundAndStopSoundCallWinmm()
        {
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("WINMM_LOG", log);
            try
            {
                var sound = new Sound();
                sound.PlaySound("a.wav");
                sound.PlaySound(Sound.Sounds.SndSync);
                sound.FileName = "b.wav";
                sound.PlaySound();
                sound.PlaySound(Sound.Sounds.SndFileName | Sound.Sounds.SndLoop);
                sound.StopSound();
                // Five calls leave four lines, so the flags-only call made before FileName was set
                // reaches winmm with nothing, and StopSound sends a null name.
                Assert.Equal(new[] { "a.wav 0x20001", "b.wav 0x20001", "b.wav 0x20008", "(null) 0x40" }, File.ReadAllLines(log));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WINMM_LOG", null);
                File.Delete(log);
            }
        }
    }
}
