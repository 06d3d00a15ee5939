using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// The speaker test: one speaker, every speaker of the layout in turn, or one channel mask
    /// continuously. The tones play through the device's test-tone output; the masks given to it
    /// are CTSndCr.TST_BROADCAST values.
    /// </summary>
    public partial class CTSpeakers : UserControl
    {
        /// <summary>
        /// How long each speaker sounds in the single and the all-speakers test, in ms.
        /// </summary>
        private const int TestToneTime = 2000;

        /// <summary>
        /// The order of the all-speakers test, clockwise from front left.
        /// </summary>
        private static readonly uint[] TestOrder = { MeltazoConst.CONFIG_FL, MeltazoConst.CONFIG_FC, MeltazoConst.CONFIG_FR,
            MeltazoConst.CONFIG_SR, MeltazoConst.CONFIG_RR, MeltazoConst.CONFIG_RL, MeltazoConst.CONFIG_SL, MeltazoConst.CONFIG_SUBWOOFER };

        private static readonly Dictionary<uint, CTSndCr.TST_BROADCAST> TestOutputs = new Dictionary<uint, CTSndCr.TST_BROADCAST>
        {
            { MeltazoConst.CONFIG_FL, CTSndCr.TST_BROADCAST.TESTOUTPUT_FL },
            { MeltazoConst.CONFIG_FR, CTSndCr.TST_BROADCAST.TESTOUTPUT_FR },
            { MeltazoConst.CONFIG_FC, CTSndCr.TST_BROADCAST.TESTOUTPUT_C },
            { MeltazoConst.CONFIG_SL, CTSndCr.TST_BROADCAST.TESTOUTPUT_SL },
            { MeltazoConst.CONFIG_SR, CTSndCr.TST_BROADCAST.TESTOUTPUT_SR },
            { MeltazoConst.CONFIG_RL, CTSndCr.TST_BROADCAST.TESTOUTPUT_RL },
            { MeltazoConst.CONFIG_RR, CTSndCr.TST_BROADCAST.TESTOUTPUT_RR },
            { MeltazoConst.CONFIG_SUBWOOFER, CTSndCr.TST_BROADCAST.TESTOUTPUT_LFE },
        };

        /// <summary>
        /// The effects a test turns off; TurnOnAllPlaybackEffect turns on again those that were on.
        /// </summary>
        private static readonly MeltazoControlID[] PlaybackEffects = { MeltazoControlID.THXSurroundEnable,
            MeltazoControlID.THXCrystalEnable, MeltazoControlID.THXBassEnable, MeltazoControlID.THXSmrtVolEnable,
            MeltazoControlID.THXDlgPlusEnable, MeltazoControlID.EqualizerEnable, MeltazoControlID.EAXEnvEnable };

        /// <summary>
        /// Guards the test state shared with the worker thread. TestRun counts the tests; a worker
        /// whose run is no longer the current one ends without touching the state.
        /// </summary>
        private readonly object TestLock = new object();
        private int TestRun = 0;
        private volatile bool Testing = false;
        private bool TestingRound = false;
        private volatile uint _CurrentSpkIndex = 0;
        private List<MeltazoControlID> EffectsTurnedOff = null;

        /// <summary>
        /// The layout tested when the device does not report its speaker configuration.
        /// </summary>
        public uint SpeakerConfig = MeltazoConst.CONFIG_STEREO;

        public CTSpeakers()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The channel (MeltazoConst.CONFIG_*) sounding in the all-speakers test, 0 once it has
        /// ended. The pages set it too: 9999 while they wait for a single speaker, 0 when done.
        /// </summary>
        public uint CurrentSpkIndex
        {
            get { return _CurrentSpkIndex; }
            set { _CurrentSpkIndex = value; }
        }

        public bool HasSpeakerConfig(uint ASpkConfig, uint AChannel)
        {
            return (ASpkConfig & AChannel) != 0;
        }

        public bool SpeakerTesting()
        {
            return Testing;
        }

        /// <summary>
        /// Plays the mask (CTSndCr.TST_BROADCAST bits) until StopSpeakersTest.
        /// </summary>
        public void StartSpeakerTestContinuous(uint AChannelMask)
        {
            StopSpeakersTest();
            lock (TestLock)
            {
                TestRun++;
                Testing = true;
                MeltazoUtil.GetMeltazoControl().StartTestTone(AChannelMask);
            }
        }

        /// <summary>
        /// Plays every speaker of the device's layout in turn, setting CurrentSpkIndex to each.
        /// Headphone and built-in layouts carry no channel bits, so the front pair always sounds.
        /// </summary>
        public void StartSpeakersTest()
        {
            uint config;
            if (!MeltazoUtil.GetMeltazoControl().GetParamInt(MeltazoControlID.SpkConfig, out config))
                config = SpeakerConfig;
            config |= MeltazoConst.CONFIG_FL | MeltazoConst.CONFIG_FR;
            List<uint> channels = new List<uint>();
            foreach (uint channel in TestOrder)
            {
                if (HasSpeakerConfig(config, channel)) channels.Add(channel);
            }
            StartTest(channels, true);
        }

        public void TestOneSpeaker(uint AChannel)
        {
            StartTest(new uint[] { AChannel }, false);
        }

        /// <summary>
        /// Stopping an all-speakers test also sets CurrentSpkIndex to 0, so a page polling it
        /// sees the end even if the worker had just moved on.
        /// </summary>
        public void StopSpeakersTest()
        {
            lock (TestLock)
            {
                TestRun++;
                if (Testing) MeltazoUtil.GetMeltazoControl().StopTestTone();
                if (Testing && TestingRound) _CurrentSpkIndex = 0;
                Testing = false;
                TestingRound = false;
            }
        }

        private void StartTest(IList<uint> AChannels, bool ARound)
        {
            StopSpeakersTest();
            lock (TestLock)
            {
                int run = ++TestRun;
                Testing = true;
                TestingRound = ARound;
                // Set before the worker starts, so a page polling it right after the start does
                // not read 0 and take the test as already over.
                if (ARound) _CurrentSpkIndex = AChannels[0];
                Thread worker = new Thread(() => PlayChannels(run, AChannels));
                worker.IsBackground = true;
                worker.Start();
            }
        }

        private void PlayChannels(int ARun, IList<uint> AChannels)
        {
            MeltazoControl ctrl = MeltazoUtil.GetMeltazoControl();
            foreach (uint channel in AChannels)
            {
                lock (TestLock)
                {
                    if (ARun != TestRun) return;
                    if (TestingRound) _CurrentSpkIndex = channel;
                    ctrl.StartTestTone((uint)TestOutputs[channel]);
                }
                Thread.Sleep(TestToneTime);
            }
            lock (TestLock)
            {
                if (ARun != TestRun) return;
                ctrl.StopTestTone();
                if (TestingRound) _CurrentSpkIndex = 0;
                Testing = false;
                TestingRound = false;
            }
        }

        /// <summary>
        /// Turns off the playback effects that are on and remembers them. A second call before
        /// TurnOnAllPlaybackEffect keeps the first record, so the effects' own states come back.
        /// </summary>
        public void TurnOffAllPlaybackEffect(MeltazoControl ACtrl, MainWindow AWin)
        {
            if (EffectsTurnedOff != null) return;
            if (AWin != null) AWin.OnSpeakerTestEffects(false);
            EffectsTurnedOff = new List<MeltazoControlID>();
            foreach (MeltazoControlID id in PlaybackEffects)
            {
                bool enabled;
                if (ACtrl.GetParamBool(id, out enabled) && enabled)
                {
                    ACtrl.SetParamBool(id, false);
                    EffectsTurnedOff.Add(id);
                }
            }
        }

        public void TurnOnAllPlaybackEffect(MeltazoControl ACtrl, MainWindow AWin)
        {
            if (EffectsTurnedOff == null) return;
            foreach (MeltazoControlID id in EffectsTurnedOff)
            {
                ACtrl.SetParamBool(id, true);
            }
            EffectsTurnedOff = null;
            if (AWin != null) AWin.OnSpeakerTestEffects(true);
        }

        /// <summary>
        /// Leaving the settings stops any test and turns back on the effects it turned off.
        /// </summary>
        public void UnloadControl()
        {
            StopSpeakersTest();
            TurnOnAllPlaybackEffect(MeltazoUtil.GetMeltazoControl(), null);
        }
    }
}
