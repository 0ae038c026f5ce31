// Stand-in for the host's plug-in API, which cannot be had here: the radio interface that the host
// calls, its two enums, and the host's log, which this stand-in writes to standard error.
using System;

namespace centrafuse.Plugins
{
    public enum RADIO_DIRECTION
    {
        RADIO_DIRECTION_UP,
        RADIO_DIRECTION_DOWN,
    }

    public enum RADIO_TUNE_BAND
    {
    }

    public interface ICFRadio
    {
        string GetRDSInformation();
        int GetStation();
        bool InitializeRadio();
        void Mute();
        bool ResumeRadio(int currentFreq);
        int SeekFreq(RADIO_DIRECTION searchDirection, int currentFreq);
        bool SetTuneBand(RADIO_TUNE_BAND Band);
        void ShutdownRadio();
        void StandbyRadio(int currentFreq);
        bool StereoLock();
        bool StereoLockSupport();
        int TuneFreq(int Freq);
        void UnMute();
        string RadioDevice { get; }
    }

    public static class CFTools
    {
        public static void writeLog(string source, string message)
        {
            Console.Error.WriteLine(source + ": " + message);
        }

        public static void writeError(string message, string stackTrace)
        {
            Console.Error.WriteLine("error: " + message + Environment.NewLine + stackTrace);
        }
    }
}
