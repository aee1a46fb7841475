using System;
using System.Runtime.InteropServices;

namespace QCPROMeas
{
    /// <summary>
    /// Each instance holds at most one stored file name. Every call goes through the same static
    /// winmm PlaySound entry point.
    /// </summary>
    public class Sound
    {
        /// <summary>
        /// Sounds can either be played synchronously or asynchronously, be controlled by volume,
        /// be get repeated, etc.
        /// </summary>
        /// <see cref="http://www.codeproject.com/KB/audio-video/howtoplaysounds.aspx">How to Play
        ///  Sounds in Visual C# : Getting Started</see> for a nice introduction to Sounds in C#.
        public enum Sounds
        {
            /// <summary>
            /// Play synchronously (default)
            /// </summary>
            SndSync = 0x0,

            /// <summary>
            /// Plays the sound asynchronously and returns immediately.
            /// </summary>
            SndAsync = 0x0001,

            /// <summary>
            ///  If the specified sound cannot be found, return silently without playing the default sound. 
            /// </summary>
            SndNoDefault = 0x0002,

            /// <summary>
            /// Indicates that pszSound is a memory file containing a WAV resource. 
            /// If this flag is specified, yes needs the alias flag to Play from memory 
            /// which is a Play SndMemory | SndNow
            /// </summary>
            SndMemory = 0x0004,

            /// <summary>
            /// Sound to be played repeatedly. 
            /// </summary>
            /// <remarks>Sample how to Loop = http://www.codeproject.com/KB/audio-video/howtoplaysounds.aspx#PlaytheTeaser</remarks>
            SndLoop = 0x0008,

            /// <summary>
            /// Do not interrupt the playing of the currently playing sound.
            /// </summary>
            SndNoStop = 0x0010,

            /// <summary>
            /// The pszSound parameter is a WAV file name. 
            /// </summary>
            SndFileName = 0x00020000,

            /// <summary>
            /// The pszSound parameter is an alias name of a sound in the registry. 
            /// </summary>
            SndAlias = 0x00010000,

            /// <summary>
            /// Play the sound using the SndAlias in a resource referenced by the instance handle hMod paramter.
            /// </summary>
            SndAliasID = 0x00110000,

            /// <summary>
            /// Not supported
            /// </summary>
            SndApplication = 0x80,

            /// <summary>
            /// The pszSound parameter is a resource identifier; hmod identifies the instance that contains the resource.
            /// </summary>
            SndResource = 0x40004,

            /// <summary>
            /// Not supported
            /// </summary>
            SndPurge = 0x40,

            // = 0x20 - Undefined

            /// <summary>
            /// The sound is played through the waveOut device synchronously, 
            /// but PlaySound returns before the sound has finished playing.
            /// </summary>
            SndNoWait = 0x00002000
        }

        /// <summary>
        /// Starts as "" rather than null so that PlaySound(Sounds) can test for an unset name by
        /// comparing with "".
        /// </summary>
        public string FileName = "";

        public Sound()
        {
        }

        public Sound(string _filename)
        {
            this.FileName = _filename;
        }

        /// <summary>
        /// PlaySound - will immediately play the file provided, interupting whatever is currently playing.
        /// </summary>
        /// <param name="_filename"></param>
        public void PlaySound(string _filename)
        {
            // The default combines SndFileName (0x00020000) with SndAsync (0x0001) to give
            // 0x00020001, so the argument is read as a WAV path and the call returns without
            // waiting for playback to end.
            this.PlaySound(_filename, Sounds.SndFileName | Sounds.SndAsync);
        }

        /// <summary>
        /// PlaySound - will immediately play the file provided, interupting whatever is currently playing.
        /// </summary>
        /// <param name="_filename"></param>
        /// <param name="flags"></param>
        public void PlaySound(string _filename, Sounds flags)
        {
            // hmod is always IntPtr.Zero here, so flags are expected to name a file or alias
            // rather than SndResource, which would need a module handle.
            PlaySound(_filename, IntPtr.Zero, (uint) flags);
        }

        /// <summary>
        /// PlaySound - Will play the sound file in the objects property immediately, overiding what ever is currently playing
        /// </summary>
        /// <param name="flags">Sound Plave behaviour</param>
        public void PlaySound(Sounds flags)
        {
            // An empty FileName means nothing has been assigned, and the call then does nothing,
            // with no error and no sound. A null FileName is not equal to "" and is passed through
            // to the API.
            if (FileName != "")
            {
                PlaySound(FileName, IntPtr.Zero, (uint) flags);
            }
        }

        /// <summary>
        /// PlaySound - Will play immediately, overiding whatever is currently playing
        /// </summary>
        public void PlaySound()
        {
            // Uses the same default flags as PlaySound(string), 0x00020001, but applies them to
            // the stored FileName.
            PlaySound(Sounds.SndFileName | Sounds.SndAsync);
        }

        /// <summary>
        /// Stops any sound if playing.
        /// </summary>
        public void StopSound()
        {
            // Passing null as the sound name with SndPurge (0x40) as the only flag is the call
            // used to stop playback; no file name or hmod is involved, so IntPtr.Zero is passed
            // for the handle.
            PlaySound(null,IntPtr.Zero,(uint)Sounds.SndPurge);
        }

        /// <summary>
        /// PlaySound, Windows API that plays sounds
        /// </summary>
        /// <param name="pszSound">A string that specifies the sound to play. The maximum length, including the null terminator, is 256 characters. </param>
        /// <param name="hmod">Handle to the executable file that contains the resource to be loaded. This parameter must be NULL unless SND_RESOURCE is specified in fdwSound. </param>
        /// <param name="fdwSound">Flags for playing the sound</param>
        /// <returns></returns>
        [DllImport( "winmm.dll" )]
        private static extern int PlaySound(string pszSound, IntPtr hmod, UInt32 fdwSound);

    }
}
