/*
 * Exposes a USB FM radio, driven through a native library, to the host through the ICFRadio
 * interface. Each hardware action is a P/Invoke call; a static init flag, taken from HWInit's
 * result by InitializeRadio and ResumeRadio and cleared by StandbyRadio and ShutdownRadio, gates
 * tuning, seeking and muting. Host frequencies are the library's values divided by ten: TuneFreq
 * multiplies by ten before FMTune, and GetStation, SeekFreq and TuneFreq divide what the library
 * reports by ten. GetStation also caches the label that GetRDSInformation puts first, so RDS
 * output carries the frequency last read by GetStation. Exceptions from native calls are caught,
 * logged through CFTools and turned into a failure value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using centrafuse.Plugins;

namespace Radio
{
    public class USBRadio : ICFRadio
    {
        #region Enumerations
        public enum MuteCondition : int
        {
            Off = 0,
            On = 1,
        }
        #endregion

        #region DLLImports

        /// <summary>
        /// Every DllImport below resolves its entry point in this one library, located by the
        /// normal native DLL search when first called.
        /// </summary>
        const string usbradiodll = "USBRadio.dll"; 

        /// <summary>
        /// Takes the library's units; TuneFreq passes ten times the host value, so a host 9810 is
        /// sent as 98100.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "FMTune")]
        public static extern bool FMTune(int frequency);

        /// <summary>
        /// GetStation and TuneFreq divide this by ten for the host, and GetStation divides it by
        /// 1000.0 for the MHz label, so 98100 gives station 9810 and label "98.1".
        /// </summary>
        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "GetCurrStation")]
        public static extern int GetCurrStation();

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "GetModuleName")]
        public static extern System.Text.StringBuilder GetModuleName();

        /// <summary>
        /// Like the other VB_ buffer calls, the caller supplies a StringBuilder sized to the
        /// capacity and passes that capacity by ref; GetRDSInformation reads the PS length back
        /// afterwards to trim the text.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "VB_GetRDSText")]
        public static extern bool VB_GetRDSText(System.Text.StringBuilder sRDSBuffer, ref short iRDSLength);

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "GetSignal")]
        public static extern byte GetSignal();

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "HWDeInit")]
        public static extern bool HWDeInit();

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "HWInit")]
        public static extern bool HWInit();

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "IsStereo")]
        public static extern bool IsStereo();

        /// <summary>
        /// Returns the found frequency in library units as a 64-bit value; SeekFreq divides it by
        /// ten and narrows it to int.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "SeekStation")]
        public static extern Int64 SeekStation(bool SeekUp);

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "SetMute")]
        public static extern void SetMute(bool mute);

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "SetVolume")]
        public static extern void SetVolume(int left, int right);

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "VB_GetModuleName")]
        public static extern bool VB_GetModuleName(System.Text.StringBuilder sNameBuffer, ref short iNameLength);

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "VB_GetRDSPS")]
        public static extern bool VB_GetRDSPS(System.Text.StringBuilder sNameBuffer, ref short iNameLength);

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "VB_GetRadioRegisters")]
        public static extern bool VB_GetRadioRegisters(System.Text.StringBuilder sRegBuffer, ref short iRegLength);

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "VB_GetRDSRegisters")]
        public static extern bool VB_GetRDSRegisters(System.Text.StringBuilder sRegBuffer, ref short iRegLength);

        [System.Runtime.InteropServices.DllImport(usbradiodll, EntryPoint = "VB_GetFrequency")]
        public static extern double VB_GetFrequency();

        #endregion

        #region ICFRadio Members

        DateTime dt = DateTime.Now;
        /// <summary>
        /// Written only by GetStation; it starts empty, so RDS output before any GetStation call
        /// begins with just "MHz".
        /// </summary>
        string _frequency = "";

        /// <summary>
        /// Builds "&lt;freq&gt;MHz", then appends the Program Service name and the radio text when
        /// each is usable. The string is returned only when the radio text call succeeds; if it
        /// returns false or anything throws, the result is null even when a PS name was read.
        /// </summary>
        public string GetRDSInformation()
        {
            try
            {
                // Buffer capacities for the two native reads; both go by ref, so the library may
                // overwrite them.
                short iLength = 9;
                short iLengthRT = 256;
                string strRDS = _frequency + "MHz";
                System.Text.StringBuilder strRDSPS = new System.Text.StringBuilder(iLength); //9
                System.Text.StringBuilder strRDSRT = new System.Text.StringBuilder(iLengthRT); //256

                string strTemp; int ix;

                // fetch RDS Program Service name
                if (VB_GetRDSPS(strRDSPS, ref iLength))
                {
                    // get rid of all the junk
                    strTemp = strRDSPS.ToString();
                    if (strRDSPS.Length > 0)
                    {
                        // Text is cut at its first double space, e.g. "NEWS 1  abc" becomes "NEWS
                        // 1"; ix > 0 leaves a string that starts with two spaces uncut.
                        ix = strTemp.IndexOf("  ");
                        if (ix > 0)
                            strTemp = strTemp.Remove(ix);

                        // Caps the PS text at the length the library reported; a negative length
                        // skips the cap.
                        if (iLength >= 0 && strTemp.Length > iLength)
                            strTemp = strTemp.Remove(iLength);
                        strRDS = strRDS + " " + strTemp;
                    }
                }


                // fetch radio text
                if (VB_GetRDSText(strRDSRT, ref iLengthRT))
                {
                    // get rid of all the junk
                    strTemp = strRDSRT.ToString();

                    if (strRDSRT.Length > 0)
                    {
                        ix = strTemp.IndexOf("  ");
                        // Same double-space cut as for the PS name; text that is then empty, blank
                        // or only "..." is dropped.
                        if (ix > 0) strTemp = strTemp.Remove(ix);
                        // Check for null string, or just "..." and ignore it if so
                        if (!(String.IsNullOrEmpty(strTemp) || ((strTemp.Trim() == ""))
                                                            || ((strTemp.Trim() == "..."))))
                        {
                            if (strRDS.Length > 0)
                            {
                                strRDS = strRDS + " " + strTemp;
                            }   
                        }
                    }
                    System.Diagnostics.Debug.WriteLine("USBRadio.DLL - GetRDSInformation Called. RDSData: " + strRDS);
                    return strRDS;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - GetRDSInformation() exception = " + ex.ToString());

                CFTools.writeError(ex.Message, ex.StackTrace);
                CFTools.writeLog("USBRadio", "EXCEPTION THROWN getting RDS data");
            }

            return null;
        }

        public int GetStation()
        {
            // GetCurrStation is read twice, once for the host value and once for the MHz label.
            int station = GetCurrStation() / 10;

            _frequency = (GetCurrStation() / 1000.00).ToString();

            return station;
        }

        /// <summary>
        /// Static, so shared by every instance; it starts true, so the gated methods reach the
        /// library even before InitializeRadio runs.
        /// </summary>
        static bool init = true;

        public bool InitializeRadio()
        {
            CFTools.writeLog("USBRadio", "");
            System.Diagnostics.Debug.WriteLine("USBRadio.DLL - InitializeRadio()");

            // This is cleared before the call so that, if HWInit throws, the flag stays false and
            // the method reports failure.
            init = false;
            try
            {
                init = HWInit();
                CFTools.writeLog("USBRadio", "init = " + init.ToString());
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - Radio hardware initialised = " + init.ToString());
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - InitializeRadio() exception = " + ex.ToString());

                CFTools.writeError(ex.Message, ex.StackTrace);
                CFTools.writeLog("USBRadio", "EXCEPTION THROWN initialising radio.");
            }
            return init;
        }

        /// <summary>
        /// Does nothing while init is false; a native failure is logged and swallowed.
        /// </summary>
        public void Mute()
        {
            try
            {
                if (init == true)
                {
                	SetMute(true);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - Mute() exception = " + ex.ToString());

                CFTools.writeError(ex.Message, ex.StackTrace);
            }
        }

        public bool ResumeRadio(int currentFreq)
        {

            // Cleared first so that, if HWInit throws, the method reports failure.
            init = false;
            try
            {
                // init takes HWInit's result, so tuning and muting work again after StandbyRadio
                // and this method reports whether the hardware came back.
                init = HWInit();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - ResumeRadio() exception = " + ex.ToString());

                CFTools.writeError(ex.Message, ex.StackTrace);
                CFTools.writeLog("USBRadio", "EXCEPTION THROWN resuming radio from standby.");
            }

            return init;
        }

        /// <summary>
        /// Returns the seeked frequency in host units, e.g. SeekStation returning 101300 gives
        /// 10130. Returns -1 when init is false or anything throws; a direction other than up or
        /// down returns currentFreq unchanged.
        /// </summary>
        public int SeekFreq(RADIO_DIRECTION searchDirection, int currentFreq)
        {
            try
            {
                if (init == true)
                {
                        switch (searchDirection)
                        {
                            case RADIO_DIRECTION.RADIO_DIRECTION_UP:
                                // The Int64 is divided before conversion; a result outside int
                                // range makes Convert.ToInt32 throw, which the catch turns into
                                // -1.
                                currentFreq = (Convert.ToInt32( SeekStation(true) / 10 ));
                                break;

                            case RADIO_DIRECTION.RADIO_DIRECTION_DOWN:
                                currentFreq = (Convert.ToInt32(SeekStation(false) / 10));
                                break;
                        }
                    System.Diagnostics.Debug.WriteLine("USBRadio.DLL - SeekFreq Tuned to " + currentFreq.ToString());

                    return currentFreq;
                }
                else System.Diagnostics.Debug.WriteLine("USBRadio.DLL - SeekFreq Called but init is false.");

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - SeekFreq() exception = " + ex.ToString());

                CFTools.writeError(ex.Message, ex.StackTrace);
                CFTools.writeLog("USBRadio", "EXCEPTION THROWN seeking frequency.");
            }

            return -1;
        }

        /// <summary>
        /// Always reports failure and changes no band.
        /// </summary>
        public bool SetTuneBand(RADIO_TUNE_BAND Band)
        {
            // Not used.
            return false;
        }

        /// <summary>
        /// Mutes before HWDeInit. init is cleared even when it was already false, but if SetMute or
        /// HWDeInit throws, the clearing line is skipped and init keeps its old value.
        /// </summary>
        public void ShutdownRadio()
        {
            try
            {
                if (init == true)
                {
                	// mute it and turn off.
                	SetMute(true);
                	HWDeInit();
                }
                    init = false; 

            	
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - ShutdownRadio() exception = " + ex.ToString());

                CFTools.writeError(ex.Message, ex.StackTrace);
                CFTools.writeLog("USBRadio", "EXCEPTION THROWN shutting down radio.");
            }


        }

        /// <summary>
        /// Same steps and failure behaviour as ShutdownRadio; currentFreq is not passed to the
        /// library, and ResumeRadio is what sets init again.
        /// </summary>
        public void StandbyRadio(int currentFreq)
        {
            try
            {
                if (init == true)
                {
	                // mute it and turn off.
	                SetMute(true);
	                HWDeInit();     
                }
	                init = false;                
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - StandbyRadio() exception = " + ex.ToString());

                CFTools.writeError(ex.Message, ex.StackTrace);
                CFTools.writeLog("USBRadio", "EXCEPTION THROWN putting radio into standby.");
            }
        }

        /// <summary>
        /// Not gated by init; the library is asked directly and any exception gives false.
        /// </summary>
        public bool StereoLock()
        {
            try
            {
            	return IsStereo();
            }
            catch (Exception ex)
            {
                CFTools.writeError(ex.Message, ex.StackTrace);
            }

            return false;
        }

        public bool StereoLockSupport()
        {
            return true;
        }

        /// <summary>
        /// Accepts 8700 to 10800 inclusive, i.e. 87.00 to 108.00 MHz by the label scale, and
        /// returns 0 outside it. While init is false the request is returned untouched without
        /// tuning. On success the value returned is the station read back after tuning, so it can
        /// differ from the request.
        /// </summary>
        public int TuneFreq(int Freq)
        {
            try
            {
                if (init == true)
                {
                	if(Freq > 10800) return 0;
					if(Freq < 8700) return 0;	                
					
	                    
                        System.Diagnostics.Debug.WriteLine("USBRadio.DLL - TuneFreq Tuning to " + (Freq * 10).ToString());
	                    // E.g. a request of 9810 is sent as 98100.
	                    FMTune(Freq * 10);
	                    // Reads back what the hardware actually tuned to; if this throws, the
	                    // catch leaves Freq at the requested value and returns that.
	                    Freq = GetCurrStation() / 10;
	                    
	                    System.Diagnostics.Debug.WriteLine("USBRadio.DLL - TuneFreq Tuned to " + Freq.ToString());

                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - TuneFreq() exception = " + ex.ToString());

                CFTools.writeError(ex.Message, ex.StackTrace);
            }

            return Freq;

        }

        /// <summary>
        /// Does nothing while init is false; a native failure is logged and swallowed.
        /// </summary>
        public void UnMute()
        {
            try
            {
                if (init == true)
                {
                	SetMute(false);                	
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("USBRadio.DLL - UnMute() exception = " + ex.ToString());

                CFTools.writeError(ex.Message, ex.StackTrace);
            }
        }

        #endregion

        #region (ICFRadio) Not currently used
        public string RadioDevice
        {
            get { return "Silabs/ADS/PCear USB Radio - Andy Quarinia"; }
        }
        #endregion

    }

}
