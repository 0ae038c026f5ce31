/*
 * Drives the radio plug-in from a console. Each line of standard input is trimmed, matched to a
 * command and answered with one call on the ICFRadio, and the result is printed. Input ends when
 * ReadLine returns null at end of stream. Commands that need a current frequency read it from
 * GetStation just before the call, since the program keeps no frequency of its own.
 */
using System;
using centrafuse.Plugins;

namespace Example
{
    /// <summary>
    /// Does the host's part: creates the plug-in as the host's ICFRadio and, for each line read from
    /// standard input, calls one member and prints what it returns.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Printed for any line that matches no command, an empty line included.
        /// </summary>
        const string commands = "commands: init, tune N, seek up, seek down, station, rds, stereo, mute, unmute, standby, resume, shutdown, device";

        static void Main()
        {
            ICFRadio radio = new Radio.USBRadio();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string command = line.Trim();
                int freq;
                // A line such as "tune x", whose number fails to parse, falls through to the
                // switch, matches nothing there and prints the command list.
                if (command.StartsWith("tune ") && int.TryParse(command.Substring(5), out freq))
                {
                    Console.WriteLine(radio.TuneFreq(freq));
                    continue;
                }
                switch (command)
                {
                    case "init": Console.WriteLine(radio.InitializeRadio()); break;
                    // The seek starts from the station the tuner reports at that moment, so a tune
                    // done earlier is picked up without any state in this program.
                    case "seek up": Console.WriteLine(radio.SeekFreq(RADIO_DIRECTION.RADIO_DIRECTION_UP, radio.GetStation())); break;
                    case "seek down": Console.WriteLine(radio.SeekFreq(RADIO_DIRECTION.RADIO_DIRECTION_DOWN, radio.GetStation())); break;
                    case "station": Console.WriteLine(radio.GetStation()); break;
                    // A null result is replaced by "no RDS" so the output line is never blank.
                    case "rds": Console.WriteLine(radio.GetRDSInformation() ?? "no RDS"); break;
                    case "stereo": Console.WriteLine("support " + radio.StereoLockSupport() + ", lock " + radio.StereoLock()); break;
                    // Void members print "ok" only to show that the call returned.
                    case "mute": radio.Mute(); Console.WriteLine("ok"); break;
                    case "unmute": radio.UnMute(); Console.WriteLine("ok"); break;
                    case "standby": radio.StandbyRadio(radio.GetStation()); Console.WriteLine("ok"); break;
                    case "resume": Console.WriteLine(radio.ResumeRadio(radio.GetStation())); break;
                    case "shutdown": radio.ShutdownRadio(); Console.WriteLine("ok"); break;
                    case "device": Console.WriteLine(radio.RadioDevice); break;
                    default: Console.WriteLine(commands); break;
                }
            }
        }
    }
}
