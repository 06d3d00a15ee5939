/*
 * Drives the device-control layer as the pages use it, against the simulated device. Each test
 * gets its own MeltazoControl bound to the playback and recording endpoints, its own state file
 * chosen through an environment variable, and a list that records every callback the control
 * raises. The tests then check that values round-trip, that bad values are refused without a
 * callback, and that changes are reported on the right endpoint. One test checks that the settings
 * outlive a rebind on the same file. Another checks how device control passes between two clients.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Meltazo;
using Xunit;

namespace Meltazo.Tests
{
    /// <summary>
    /// The device-control layer as the pages use it, on the simulated device of the Sound Core
    /// stand-in (bound the way MainWindow.InitializeDevice binds it), each test on its own state file.
    /// </summary>
    public class MeltazoControlTests : IDisposable
    {
        private readonly MeltazoControl Ctrl = new MeltazoControl();
        /// <summary>
        /// Each callback is kept as (event mask, control ID, raw parameter, endpoint ID), so tests
        /// can assert both what changed and which endpoint reported it.
        /// </summary>
        private readonly List<Tuple<CTSoundCore._etEventMask, MeltazoControlID, uint, string>> Calls =
            new List<Tuple<CTSoundCore._etEventMask, MeltazoControlID, uint, string>>();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own file name and no
        /// test sees another's device state.
        /// </summary>
        private readonly string StateFile = Path.Combine(Path.GetTempPath(), "MeltazoDevice-" + Guid.NewGuid().ToString("N") + ".txt");

        public MeltazoControlTests()
        {
            // This is set before Bind reaches the device, so the device state is kept in this
            // test's own file.
            Environment.SetEnvironmentVariable(CTSndCrLib.CTSndCrSession.StateFileVariable, StateFile);
            Bind(Ctrl);
            // The reset runs before the handler is attached, so its changes are not in Calls; the
            // refusal test relies on Calls being empty.
            Ctrl.RestoreDefault();
            Ctrl.MeltazoCallback += (AMask, AID, AParam, AEndpointID) => Calls.Add(Tuple.Create(AMask, AID, AParam, AEndpointID));
        }

        public void Dispose()
        {
            // Endpoints are released before the state file is deleted.
            Ctrl.ClearAllEndpoints();
            File.Delete(StateFile);
        }

        /// <summary>
        /// Each endpoint is bound and then selected, so parameter calls have a target on both the
        /// playback and the recording side. Binding has to succeed, or the test stops there.
        /// </summary>
        private static void Bind(MeltazoControl ACtrl)
        {
            Assert.Equal(MalCtrlInitResult.Success, ACtrl.BindPlaybackEndpoint(CTSoundCoreDevice.CLSID, CTSoundCoreDevice.PlaybackEndpointID));
            ACtrl.SelectPlaybackEndpoint(CTSoundCoreDevice.PlaybackEndpointID);
            Assert.Equal(MalCtrlInitResult.Success, ACtrl.BindRecordingEndpoint(CTSoundCoreDevice.CLSID, CTSoundCoreDevice.RecordingEndpointID));
            ACtrl.SelectRecordingEndpoint(CTSoundCoreDevice.RecordingEndpointID);
        }

        [Fact]
        public void EffectSwitchAndLevel_RoundTrip_AndReportTheirIDs()
        {
            bool Enabled;
            double Level;
            Assert.True(Ctrl.SetParamBool(MeltazoControlID.THXSurroundEnable, true));
            Assert.True(Ctrl.SetParamDouble(MeltazoControlID.THXSurroundValue, 0.3));

            Assert.True(Ctrl.GetParamBool(MeltazoControlID.THXSurroundEnable, out Enabled));
            Assert.True(Enabled);
            Assert.True(Ctrl.GetParamDouble(MeltazoControlID.THXSurroundValue, out Level));
            Assert.Equal(0.3, Level);
            // A boolean true arrives as raw parameter 1, reported on the playback endpoint.
            Assert.Contains(Tuple.Create(CTSoundCore._etEventMask.ETVM_PARAMETER, MeltazoControlID.THXSurroundEnable, 1u, CTSoundCoreDevice.PlaybackEndpointID), Calls);
            // A double arrives as the bit pattern of a float held in the uint parameter: the
            // uint's bytes are read back as a float, and 0.3 gives 0.3f.
            Assert.Contains(Calls, c => c.Item2 == MeltazoControlID.THXSurroundValue && BitConverter.ToSingle(BitConverter.GetBytes(c.Item3), 0) == 0.3f);
        }

        [Fact]
        public void Settings_AreThereAgain_WhenTheDeviceIsCreatedAnewOnTheSameFile()
        {
            List<stEnumPresetData> List = new List<stEnumPresetData>();
            uint Config, Active;
            double Delay, Band;
            Ctrl.SetParamInt(MeltazoControlID.SpkConfig, MeltazoConst.CONFIG_HEADPHONE);
            Ctrl.SetParamDouble(MeltazoControlID.SpkCalibratorFrontLeftDelay, 0.0125);
            Ctrl.SetParamDouble(MeltazoControlID.EqualizerBand2, 4.5);
            Assert.True(Ctrl.SavePreset(MeltazoControlID.EqualizerSavePreset, "Movie Night"));

            // The program ends (no session is left on the device) and starts again.
            Ctrl.ClearAllEndpoints();
            // Binding again on the same state file stands for a fresh start, so the values read
            // below come from the file and not from the earlier session.
            Bind(Ctrl);

            Ctrl.GetParamInt(MeltazoControlID.SpkConfig, out Config);
            Assert.Equal(MeltazoConst.CONFIG_HEADPHONE, Config);
            Ctrl.GetParamDouble(MeltazoControlID.SpkCalibratorFrontLeftDelay, out Delay);
            Assert.Equal(0.0125, Delay);
            Ctrl.GetPresetList(MeltazoControlID.EqualizerEnumPreset, List);
            // The saved preset is the custom one. Its name is a fixed char array padded with NULs,
            // hence the trim.
            stPresetInfo Custom = List.Find(p => p.presetInfo.presetType == etPresetType.ePresetType_Custom).presetInfo;
            Assert.Equal("Movie Night", new string(Custom.presetName).TrimEnd('\0'));
            Ctrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out Active);
            Assert.Equal((uint)Custom.presetId, Active);
            // Switching to preset 1 and back to the saved one loads band 2 from the preset itself,
            // so the 4.5 read below shows the preset's bands were kept.
            Ctrl.SetActivePreset(MeltazoControlID.EqualizerActivePreset, 1);
            Ctrl.SetActivePreset(MeltazoControlID.EqualizerActivePreset, Active);
            Ctrl.GetParamDouble(MeltazoControlID.EqualizerBand2, out Band);
            Assert.Equal(4.5, Band);
        }

        [Fact]
        public void ValueOutsideRange_OrUnlistedSpeakerConfig_IsRefused()
        {
            double Band;
            uint Config;
            // 30 is outside the equalizer band range, so the set is refused and the band keeps its
            // default of 0.
            Assert.False(Ctrl.SetParamDouble(MeltazoControlID.EqualizerBand1, 30));
            Assert.True(Ctrl.GetParamDouble(MeltazoControlID.EqualizerBand1, out Band));
            Assert.Equal(0, Band);
            // CONFIG_BUILDIN is not among the listed configurations, so it is refused and stereo,
            // the default after the reset, stays.
            Assert.False(Ctrl.SetParamInt(MeltazoControlID.SpkConfig, MeltazoConst.CONFIG_BUILDIN));
            Assert.True(Ctrl.GetParamInt(MeltazoControlID.SpkConfig, out Config));
            Assert.Equal(MeltazoConst.CONFIG_STEREO, Config);
            // Refused sets raise no callback at all.
            Assert.Empty(Calls);
        }

        [Fact]
        public void EqualizerPreset_SavedSelectedAndRemoved()
        {
            List<stEnumPresetData> List = new List<stEnumPresetData>();
            uint Active;
            double Band;
            Ctrl.SetParamDouble(MeltazoControlID.EqualizerBand2, 4.5);
            Assert.True(Ctrl.SavePreset(MeltazoControlID.EqualizerSavePreset, "Mine"));
            Assert.True(Ctrl.GetPresetList(MeltazoControlID.EqualizerEnumPreset, List));
            // After one save, the only non-standard entry is the one just saved.
            stPresetInfo Custom = List.Find(p => p.presetInfo.presetType != etPresetType.ePresetType_Standard).presetInfo;
            Assert.Equal("Mine", new string(Custom.presetName).TrimEnd('\0'));
            // Saving makes the new preset the active one.
            Assert.True(Ctrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out Active));
            Assert.Equal((uint)Custom.presetId, Active);
            // A save is reported as an enum-list change under the save-preset ID.
            Assert.Contains(Calls, c => c.Item1 == CTSoundCore._etEventMask.ETVM_ENUMLIST_CHANGED && c.Item2 == MeltazoControlID.EqualizerSavePreset);

            // Preset 1 carries 0 for band 2, so selecting it overwrites the 4.5.
            Ctrl.SetActivePreset(MeltazoControlID.EqualizerActivePreset, 1);
            Ctrl.GetParamDouble(MeltazoControlID.EqualizerBand2, out Band);
            Assert.Equal(0, Band);
            Ctrl.SetActivePreset(MeltazoControlID.EqualizerActivePreset, (uint)Custom.presetId);
            Ctrl.GetParamDouble(MeltazoControlID.EqualizerBand2, out Band);
            Assert.Equal(4.5, Band);

            Assert.True(Ctrl.RemovePreset(MeltazoControlID.EqualizerRemovePreset, Custom.presetId));
            // A second removal of the same ID fails, since the preset is already gone.
            Assert.False(Ctrl.RemovePreset(MeltazoControlID.EqualizerRemovePreset, Custom.presetId));
            Ctrl.GetPresetList(MeltazoControlID.EqualizerEnumPreset, List);
            Assert.DoesNotContain(List, p => p.presetInfo.presetId == Custom.presetId);
            Ctrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out Active);
            // Removing the active preset leaves 0 as the active ID.
            Assert.Equal(0u, Active);
        }

        [Fact]
        public void VoiceFXPreset_SavedOnRecordingEndpoint_AndBandChangeLeavesIt()
        {
            List<stEnumPresetData> List = new List<stEnumPresetData>();
            uint Active;
            Ctrl.SetParamDouble(MeltazoControlID.MicVoiceFXPitch, 3);
            Assert.True(Ctrl.SavePreset(MeltazoControlID.MicVoiceFXSavePreset, "Robot"));
            Ctrl.GetPresetList(MeltazoControlID.MicVoiceFXEnumPreset, List);
            Assert.Contains(List, p => p.presetInfo.presetType == etPresetType.ePresetType_Custom);

            // Changing a value after the save drops the active preset to 0. The change is reported
            // under the active-preset ID on the recording endpoint.
            Ctrl.SetParamDouble(MeltazoControlID.MicVoiceFXPitch, 2);
            Ctrl.GetActivePreset(MeltazoControlID.MicVoiceFXActivePreset, out Active);
            Assert.Equal(0u, Active);
            Assert.Contains(Calls, c => c.Item2 == MeltazoControlID.MicVoiceFXActivePreset && c.Item4 == CTSoundCoreDevice.RecordingEndpointID);
        }

        [Fact]
        public void SpeakerConfiguration_ListedAndSelected()
        {
            List<CTSoundCore._stEnumSpeakerConfigData> List = new List<CTSoundCore._stEnumSpeakerConfigData>();
            uint Config;
            Assert.True(Ctrl.GetSpkConfigList(MeltazoControlID.SpkEnumSpkConfig, List));
            Assert.Contains(List, c => c.speakerMask == MeltazoConst.CONFIG_HEADPHONE);
            Assert.Contains(List, c => c.speakerMask == MeltazoConst.CONFIG_7POINT1_PHYS_VIRTUAL);

            Assert.True(Ctrl.SetParamInt(MeltazoControlID.SpkConfig, MeltazoConst.CONFIG_HEADPHONE));
            Ctrl.GetParamInt(MeltazoControlID.SpkConfig, out Config);
            Assert.Equal(MeltazoConst.CONFIG_HEADPHONE, Config);
            // A speaker-configuration change carries the speaker mask itself as the raw parameter.
            Assert.Contains(Calls, c => c.Item2 == MeltazoControlID.SpkConfig && c.Item3 == MeltazoConst.CONFIG_HEADPHONE);
        }

        [Fact]
        public void SpeakerTestTone_SoundsOnPlaybackEndpointUntilStopped()
        {
            // A second session on the same playback endpoint lets the test see the tone mask the
            // control set on the device. It is closed at the end.
            CTSndCrLib.CTSndCrSession Device = CTSndCrLib.CTSndCrSession.Open(CTSoundCoreDevice.CLSID, CTSoundCoreDevice.PlaybackEndpointID, null);
            // The mask combines the front-left and LFE test outputs.
            uint Mask = (uint)(CTSndCr.TST_BROADCAST.TESTOUTPUT_FL | CTSndCr.TST_BROADCAST.TESTOUTPUT_LFE);
            Assert.True(Ctrl.StartTestTone(Mask));
            Assert.Equal(Mask, Device.TestToneMask);
            Assert.True(Ctrl.StopTestTone());
            // Stopping the tone clears the mask to 0.
            Assert.Equal(0u, Device.TestToneMask);
            Device.Close();
        }

        [Fact]
        public void RecordingGroupID_ReachesRecordingEndpoint()
        {
            bool Enabled;
            Assert.True(Ctrl.SetParamBool(MeltazoControlID.MicVoiceFXEnable, true));
            // A recording-group parameter is reported on the recording endpoint, not on the
            // playback one.
            Assert.Contains(Tuple.Create(CTSoundCore._etEventMask.ETVM_PARAMETER, MeltazoControlID.MicVoiceFXEnable, 1u, CTSoundCoreDevice.RecordingEndpointID), Calls);

            // With the recording endpoint removed, a recording-group read fails, while a
            // playback-group read still succeeds.
            Ctrl.RemoveRecordingEndpoint(CTSoundCoreDevice.RecordingEndpointID);
            Assert.False(Ctrl.GetParamBool(MeltazoControlID.MicVoiceFXEnable, out Enabled));
            Assert.True(Ctrl.GetParamBool(MeltazoControlID.THXMasterOnOff, out Enabled));
        }

        [Fact]
        public void ControlTakenByAnotherClient_RaisesDeviceControlPermissionState_AndStaysHeldUntilRevoked()
        {
            // A second client on the same device, cleared in the finally block so its sessions do
            // not outlive the test.
            MeltazoControl Other = new MeltazoControl();
            try
            {
                Assert.True(Ctrl.SetDeviceControlPermissionState(true));
                Bind(Other);
                // When the other client takes control, the first client is told through a
                // DeviceControlPermissionState callback.
                Assert.True(Other.SetDeviceControlPermissionState(true));
                Assert.Contains(Calls, c => c.Item2 == MeltazoControlID.DeviceControlPermissionState);

                // MainWindow.UpdateDeviceControlPermissionState(false) reads the control the panel
                // held, then revokes it: only then is it gone, and the other client keeps the device.
                Assert.True(Ctrl.GetDeviceControlPermitted());
                // Until the revoke, the first client still reports control. After it, only the
                // other client holds the device.
                Ctrl.RevokeDeviceControlPermissionState();
                Assert.False(Ctrl.GetDeviceControlPermitted());
                Assert.True(Other.GetDeviceControlPermitted());
                // Control taken again is dropped by ClearAllEndpoints.
                Assert.True(Ctrl.SetDeviceControlPermissionState(true));
                Ctrl.ClearAllEndpoints();
                Assert.False(Ctrl.GetDeviceControlPermitted());
            }
            finally
            {
                Other.ClearAllEndpoints();
            }
        }

        [Fact]
        public void GetParamAsString_GivesTheProfileText()
        {
            string Text;
            // Values are set with different setter types to check how each control's text is
            // formed.
            Ctrl.SetParamFloat(MeltazoControlID.EqualizerBand3, 1.5f);
            Ctrl.SetParamBool(MeltazoControlID.EqualizerEnable, true);
            Ctrl.SetParamInt(MeltazoControlID.THXSmrtVolMode, (uint)Interop.THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT);
            Ctrl.SetParamFloat(MeltazoControlID.THXSurroundValue, 0.3f);
            Ctrl.SetParamDouble(MeltazoControlID.THXBassValue, 25);

            Assert.True(Ctrl.GetParamAsString(MeltazoControlID.EqualizerBand3, out Text));
            // A float band gives its plain decimal text, and a boolean gives lower-case true.
            Assert.Equal("1.5", Text);
            Ctrl.GetParamAsString(MeltazoControlID.EqualizerEnable, out Text);
            Assert.Equal("true", Text);
            Ctrl.GetParamAsString(MeltazoControlID.THXSmrtVolMode, out Text);
            // An enum-valued mode comes out as its number.
            Assert.Equal("2", Text);
            Ctrl.GetParamAsString(MeltazoControlID.THXSurroundValue, out Text);
            Assert.Equal("0.3", Text);
            Ctrl.GetParamAsString(MeltazoControlID.THXBassValue, out Text);
            // A bass level set as 25 reads 0.25 in the profile text, so this control's text is
            // scaled by a hundredth.
            Assert.Equal("0.25", Text);
        }
    }
}
