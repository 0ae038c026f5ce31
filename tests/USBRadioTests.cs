using System.Runtime.InteropServices;
using centrafuse.Plugins;
using Xunit;

namespace Radio.Tests
{
    /// <summary>
    /// The tests share the tuner stand-in and the plug-in's static init flag, so they stay in one
    /// class, which runs them one after another.
    /// </summary>
    public class USBRadioTests
    {
        // The tuner stand-in's mute state, read back for the tests alone.
        [DllImport("USBRadio.dll")]
        static extern bool IsMuted();

        readonly ICFRadio radio = new USBRadio();

        /// <summary>
        /// The result is ignored here, because InitializeRadioPowersTheTunerOn asserts it.
        /// </summary>
        public USBRadioTests()
        {
            radio.InitializeRadio();
        }

        [Fact]
        public void InitializeRadioPowersTheTunerOn()
        {
            radio.ShutdownRadio();
            // After shutdown the plug-in is expected to report 0 as the station.
            Assert.Equal(0, radio.GetStation());
            Assert.True(radio.InitializeRadio());
            Assert.NotEqual(0, radio.GetStation());
        }

        [Fact]
        public void TuneFreqTunesInsideTheBandOnly()
        {
            Assert.Equal(9810, radio.TuneFreq(9810));
            // A result of 0 means the tune was rejected: 12000 and 8600 both lie outside the band,
            // and the check on GetStation shows that a rejected tune keeps the earlier station.
            Assert.Equal(0, radio.TuneFreq(12000));
            Assert.Equal(0, radio.TuneFreq(8600));
            Assert.Equal(9810, radio.GetStation());
        }

        [Fact]
        public void SeekFreqMovesToTheNearestStation()
        {
            radio.TuneFreq(9810);
            // Seeking up from 9810 is expected to land on 10170, and the new station is then
            // reported by GetStation.
            Assert.Equal(10170, radio.SeekFreq(RADIO_DIRECTION.RADIO_DIRECTION_UP, 9810));
            Assert.Equal(10170, radio.GetStation());
            Assert.Equal(9810, radio.SeekFreq(RADIO_DIRECTION.RADIO_DIRECTION_DOWN, 10170));
        }

        [Fact]
        public void GetStationReadsTheTunerAndSetsTheRDSFrequency()
        {
            radio.TuneFreq(8850);
            Assert.Equal(8850, radio.GetStation());
            // An asserted frequency of 8850 is expected to appear as "88.5MHz" in the RDS text,
            // which depends on GetStation having run first.
            Assert.StartsWith("88.5MHz ", radio.GetRDSInformation());
        }

        [Fact]
        public void GetRDSInformationCutsPaddingAndLeavesOutEmptyText()
        {
            radio.TuneFreq(9810);
            // GetStation runs between the tune and the RDS read, because per this test it sets the
            // frequency that the RDS text starts with.
            radio.GetStation();
            Assert.Equal("98.1MHz ROCKWAVE Now playing: Night Drive", radio.GetRDSInformation());
            radio.TuneFreq(10430);
            radio.GetStation();
            // At 10430 only the station name follows the frequency, because the empty text part is
            // left out.
            Assert.Equal("104.3MHz NEWS", radio.GetRDSInformation());
            radio.TuneFreq(10170);
            // With no GetStation call after this tune and no RDS data at 10170, the result is
            // expected to be null.
            Assert.Null(radio.GetRDSInformation());
        }

        [Fact]
        public void StereoLockFollowsTheStation()
        {
            radio.TuneFreq(9810);
            Assert.True(radio.StereoLock());
            radio.TuneFreq(10170);
            // The station at 10170 is expected to have no stereo lock.
            Assert.False(radio.StereoLock());
        }

        [Fact]
        public void MuteAndUnMuteReachTheTuner()
        {
            radio.Mute();
            Assert.True(IsMuted());
            radio.UnMute();
            Assert.False(IsMuted());
        }

        [Fact]
        public void ResumeRadioAfterStandbyTunesAgain()
        {
            radio.TuneFreq(9810);
            radio.StandbyRadio(9810);
            Assert.True(radio.ResumeRadio(9810));
            // Tuning after the resume shows that the tuner accepts new frequencies again.
            radio.TuneFreq(10170);
            Assert.Equal(10170, radio.GetStation());
        }

        [Fact]
        public void ShutdownRadioMutesAndStopsTuning()
        {
            radio.TuneFreq(9810);
            radio.ShutdownRadio();
            Assert.True(IsMuted());
            // Powered on behind the plug-in's back, the tuner shows whether tuning still reaches it.
            USBRadio.HWInit();
            radio.TuneFreq(10170);
            // The station stays at 9810 and the seek returns -1, showing that after shutdown the
            // plug-in no longer passes tuning on to the tuner.
            Assert.Equal(9810, radio.GetStation());
            Assert.Equal(-1, radio.SeekFreq(RADIO_DIRECTION.RADIO_DIRECTION_UP, 9810));
        }
    }
}
