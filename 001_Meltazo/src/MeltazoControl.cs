/*
 * Keeps one SoundCoreObject per bound endpoint ID, in separate playback and recording tables, plus
 * one selected current object of each kind. An endpoint has to be bound before it can be selected.
 * Every parameter, list and preset call then resolves its control ID to a current object's session
 * through GetSession, and it passes the enum member's name as the device parameter name. Device
 * notifications go the other way: each bound object's callback runs OnSoundCoreNotify, which
 * parses the name back into a control ID. A missing endpoint or session makes a call return false
 * with zeroed outputs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CTSndCrLib;

namespace Meltazo
{
    /// <summary>
    /// The device controls of the bound playback and recording endpoints. Each MeltazoControlID goes
    /// to the recording endpoint when it belongs to MeltazoGroupID.MicrophoneLineIn, else to the
    /// playback endpoint. Every change the device reports is raised through MeltazoCallback with
    /// its mapped ID.
    /// </summary>
    public class MeltazoControl
    {
        /// <summary>
        /// Longest preset name that SavePreset accepts, counted in UTF-16 characters: a
        /// 32-character name passes and a 33-character name fails.
        /// </summary>
        public const int MaxPresetChars = 32;

        public event MeltazoCallbackHandler MeltazoCallback;

        /// <summary>
        /// Keyed by endpoint ID. Each value is created by Bind and is uninitialized by Remove or
        /// ClearAllEndpoints before it leaves the table.
        /// </summary>
        private readonly Dictionary<string, SoundCoreObject> PlaybackObjects = new Dictionary<string, SoundCoreObject>();
        private readonly Dictionary<string, SoundCoreObject> RecordingObjects = new Dictionary<string, SoundCoreObject>();
        /// <summary>
        /// Null until a Select call finds its ID, and set back to null when that endpoint is
        /// removed or all endpoints are cleared. Sessions are looked up through these fields, not
        /// through the tables.
        /// </summary>
        private SoundCoreObject CurrentPlayback;
        private SoundCoreObject CurrentRecording;
        private bool ControlPermitted;

        #region Endpoints

        public MalCtrlInitResult BindPlaybackEndpoint(string ACLSID, string AEndpointID)
        {
            return Bind(PlaybackObjects, ACLSID, AEndpointID);
        }

        public MalCtrlInitResult BindRecordingEndpoint(string ACLSID, string AEndpointID)
        {
            return Bind(RecordingObjects, ACLSID, AEndpointID);
        }

        public void SelectPlaybackEndpoint(string AEndpointID)
        {
            // TryGetValue sets CurrentPlayback to null when the ID is not bound, so selecting an
            // unknown endpoint deselects the current one.
            PlaybackObjects.TryGetValue(AEndpointID, out CurrentPlayback);
        }

        public void SelectRecordingEndpoint(string AEndpointID)
        {
            RecordingObjects.TryGetValue(AEndpointID, out CurrentRecording);
        }

        public void RemovePlaybackEndpoint(string AEndpointID)
        {
            Remove(PlaybackObjects, AEndpointID);
            // The selection is dropped only when it is the endpoint being removed.
            if (CurrentPlayback != null && CurrentPlayback.GetEndpointID == AEndpointID) CurrentPlayback = null;
        }

        public void RemoveRecordingEndpoint(string AEndpointID)
        {
            Remove(RecordingObjects, AEndpointID);
            if (CurrentRecording != null && CurrentRecording.GetEndpointID == AEndpointID) CurrentRecording = null;
        }

        public void ClearAllEndpoints()
        {
            // The objects are uninitialized before the tables are cleared, because afterwards this
            // class holds no reference to them.
            foreach (SoundCoreObject Obj in PlaybackObjects.Values) Obj.Uninitialize();
            foreach (SoundCoreObject Obj in RecordingObjects.Values) Obj.Uninitialize();
            PlaybackObjects.Clear();
            RecordingObjects.Clear();
            CurrentPlayback = null;
            CurrentRecording = null;
            // Control cannot be held without endpoints, so the flag is reset as well.
            ControlPermitted = false;
        }

        public string GetCurrentPlaybackEndpointID()
        {
            // An empty string, not null, stands for no selection.
            return CurrentPlayback == null ? "" : CurrentPlayback.GetEndpointID;
        }

        public string GetCurrentRecordingEndpointID()
        {
            return CurrentRecording == null ? "" : CurrentRecording.GetEndpointID;
        }

        public SoundCoreObject GetCurrentPlaybackSoundcoreObject()
        {
            return CurrentPlayback;
        }

        public SoundCoreObject GetCurrentRecordingSoundcoreObject()
        {
            return CurrentRecording;
        }

        private MalCtrlInitResult Bind(Dictionary<string, SoundCoreObject> AObjects, string ACLSID, string AEndpointID)
        {
            // An object already bound under this ID is uninitialized and dropped first, so
            // rebinding replaces it. If the new object then fails to initialize, the endpoint
            // stays unbound. A current selection is not updated here, so select the endpoint again
            // after rebinding it.
            Remove(AObjects, AEndpointID);
            // OnSoundCoreNotify is handed to each new object, so every endpoint reports through
            // this instance's MeltazoCallback.
            SoundCoreObject Obj = new SoundCoreObject(ACLSID, AEndpointID, OnSoundCoreNotify);
            if (!Obj.IsInitialized) return MalCtrlInitResult.Unknown;
            AObjects[AEndpointID] = Obj;
            return MalCtrlInitResult.Success;
        }

        private void Remove(Dictionary<string, SoundCoreObject> AObjects, string AEndpointID)
        {
            SoundCoreObject Obj;
            // A null or unknown ID does nothing. The null check is needed because Dictionary
            // lookups throw on a null key.
            if (AEndpointID == null || !AObjects.TryGetValue(AEndpointID, out Obj)) return;
            Obj.Uninitialize();
            AObjects.Remove(AEndpointID);
        }

        /// <summary>
        /// Maps the device's parameter name to its control ID (Invalid when there is none).
        /// </summary>
        private void OnSoundCoreNotify(CTSoundCore._etEventMask AEventMask, string AParamName, uint AValue, string AEndpointID)
        {
            MeltazoControlID ID;
            // Enum.TryParse also accepts numeric strings, so the IsDefined check is needed as
            // well: a name "209" parses to THXBassValue, while "999" parses but is undefined and
            // becomes Invalid. Matching is case-sensitive.
            if (!Enum.TryParse(AParamName, out ID) || !Enum.IsDefined(typeof(MeltazoControlID), ID)) ID = MeltazoControlID.Invalid;
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            MeltazoCallbackHandler Handler = MeltazoCallback;
            if (Handler != null) Handler(AEventMask, ID, AValue, AEndpointID);
        }

        private CTSndCrSession GetSession(MeltazoControlID AID)
        {
            // The group is the hundreds part of the ID. MicVoiceFXPitch (507) gives group 5 and
            // the recording endpoint; SpkConfig (600) gives 6 and playback; Invalid (0) gives
            // group 0 and also goes to playback.
            SoundCoreObject Obj = (MeltazoGroupID)((int)AID / 100) == MeltazoGroupID.MicrophoneLineIn ? CurrentRecording : CurrentPlayback;
            return Obj == null ? null : Obj.Session;
        }

        #endregion

        #region Control permission and context

        /// <summary>
        /// True when this panel holds control: what SetDeviceControlPermissionState and
        /// RevokeDeviceControlPermissionState last left, cleared by ClearAllEndpoints. When another
        /// client takes the device, this stays true until the panel revokes its own control.
        /// </summary>
        public bool GetDeviceControlPermitted()
        {
            return ControlPermitted;
        }

        /// <summary>
        /// Takes or gives up control of both current endpoints; true when control of the playback
        /// endpoint (or, without one, of the recording endpoint) is held afterwards.
        /// </summary>
        public bool SetDeviceControlPermissionState(bool AState)
        {
            // The object whose state is reported is picked before the requests, and playback is
            // preferred; the recording result decides only when no playback endpoint is selected.
            SoundCoreObject Obj = CurrentPlayback ?? CurrentRecording;
            if (CurrentPlayback != null) SetDeviceControlPermissionState(CurrentPlayback, AState);
            if (CurrentRecording != null) SetDeviceControlPermissionState(CurrentRecording, AState);
            // HasControl is read back after the requests instead of trusting their return values.
            // Giving up control (AState false) always leaves the flag false.
            ControlPermitted = AState && Obj != null && Obj.Session != null && Obj.Session.HasControl;
            return ControlPermitted;
        }

        public bool SetDeviceControlPermissionState(SoundCoreObject AObj, bool AState)
        {
            return AObj != null && AObj.Session != null && AObj.Session.RequestControl(AState);
        }

        public void RevokeDeviceControlPermissionState()
        {
            SetDeviceControlPermissionState(false);
        }

        public void ChangeContext(CTSoundCore._etContext AContext, bool AFlag)
        {
            // Only the playback session receives the new context; the recording endpoint keeps its
            // own.
            if (CurrentPlayback != null && CurrentPlayback.Session != null) CurrentPlayback.Session.SetContext(AContext);
        }

        /// <summary>
        /// Re-reads the context of both current endpoints; true when one of them changed.
        /// </summary>
        public bool RefreshContext()
        {
            // The playback result goes into a local first so that recording is refreshed too; in a
            // single || expression, a playback change would short-circuit the second refresh.
            bool Changed = RefreshContext(CurrentPlayback);
            return RefreshContext(CurrentRecording) || Changed;
        }

        public bool RefreshContext(SoundCoreObject AObj)
        {
            // AObj.Context caches the session's last seen context. The method returns true only on
            // a difference and then updates the cache, so the next call returns false until the
            // context changes again.
            if (AObj == null || AObj.Session == null || AObj.Context == AObj.Session.Context) return false;
            AObj.Context = AObj.Session.Context;
            return true;
        }

        public bool HasFeatureID(CTSoundCore._etFeature AFeature)
        {
            // True when either current endpoint's session offers the feature.
            return (CurrentPlayback != null && CurrentPlayback.Session != null && CurrentPlayback.Session.HasFeature(AFeature))
                || (CurrentRecording != null && CurrentRecording.Session != null && CurrentRecording.Session.HasFeature(AFeature));
        }

        public bool HasMeltazoControlID(MeltazoControlID AID)
        {
            CTSndCrSession Session = GetSession(AID);
            // True only when the routed session knows a parameter with exactly this member's name.
            return Session != null && Session.HasParam(AID.ToString());
        }

        public void RestoreDefault()
        {
            if (CurrentPlayback != null && CurrentPlayback.Session != null) CurrentPlayback.Session.RestoreDefaults();
            if (CurrentRecording != null && CurrentRecording.Session != null) CurrentRecording.Session.RestoreDefaults();
        }

        #endregion

        #region Scalar parameters

        public bool GetParamBool(MeltazoControlID AID, out bool AValue)
        {
            double Value;
            bool Result = GetParamDouble(AID, out Value);
            // On failure Value is 0, so AValue is false; only the result tells false apart from
            // unavailable.
            AValue = Value != 0;
            return Result;
        }

        public bool SetParamBool(MeltazoControlID AID, bool AValue)
        {
            return SetParamDouble(AID, AValue ? 1 : 0);
        }

        public bool GetParamInt(MeltazoControlID AID, out uint AValue)
        {
            double Value;
            bool Result = GetParamDouble(AID, out Value);
            // The cast truncates toward zero, so a reported 3.7 becomes 3.
            AValue = (uint)Value;
            return Result;
        }

        public bool SetParamInt(MeltazoControlID AID, uint AValue)
        {
            return SetParamDouble(AID, AValue);
        }

        public bool GetParamFloat(MeltazoControlID AID, out float AValue)
        {
            double Value;
            bool Result = GetParamDouble(AID, out Value);
            AValue = (float)Value;
            return Result;
        }

        public bool SetParamFloat(MeltazoControlID AID, float AValue)
        {
            return SetParamDouble(AID, AValue);
        }

        public bool GetParamDouble(MeltazoControlID AID, out double AValue)
        {
            CTSndCrParamType Type;
            return GetParam(AID, out AValue, out Type);
        }

        public bool SetParamDouble(MeltazoControlID AID, double AValue)
        {
            CTSndCrSession Session = GetSession(AID);
            // False when the control's side has no selected endpoint or no session.
            return Session != null && Session.SetParam(AID.ToString(), AValue);
        }

        /// <summary>
        /// The value as a profile file stores it: bools "true"/"false", integers in decimal, floats in
        /// the invariant culture. THXBassValue is stored as a fraction of its range.
        /// </summary>
        public bool GetParamAsString(MeltazoControlID AID, out string AValue)
        {
            double Value;
            CTSndCrParamType Type;
            AValue = "";
            // AValue stays empty when the read fails.
            if (!GetParam(AID, out Value, out Type)) return false;
            if (Type == CTSndCrParamType.Bool)
                AValue = Value != 0 ? "true" : "false";
            else if (Type == CTSndCrParamType.Int)
                AValue = ((uint)Value).ToString();
            else if (AID == MeltazoControlID.THXBassValue)
            {
                double Default, Min, Max, Step;
                uint Attribute;
                GetParamInfoRange(AID, out Default, out Min, out Max, out Step, out Attribute);
                // The value is divided by the span of the range without subtracting Min, so 25 on
                // a 0..100 range gives "0.25". The float cast and the invariant culture give a dot
                // as the decimal separator in every locale.
                AValue = ((float)Value / (float)(Max - Min)).ToString(CultureInfo.InvariantCulture);
            }
            else
                AValue = ((float)Value).ToString(CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// AAttribute is the parameter's type: 0 bool, 1 integer, 2 float.
        /// </summary>
        public bool GetParamInfoRange(MeltazoControlID AID, out double ADefault, out double AMin, out double AMax, out double AStep, out uint AAttribute)
        {
            // Type starts at Bool, so a failed query leaves AAttribute at 0 and every number at
            // zero.
            CTSndCrParamType Type = CTSndCrParamType.Bool;
            CTSndCrSession Session = GetSession(AID);
            ADefault = AMin = AMax = AStep = 0;
            bool Result = Session != null && Session.GetParamRange(AID.ToString(), out ADefault, out AMin, out AMax, out AStep, out Type);
            AAttribute = Result ? (uint)Type : 0;
            return Result;
        }

        private bool GetParam(MeltazoControlID AID, out double AValue, out CTSndCrParamType AType)
        {
            CTSndCrSession Session = GetSession(AID);
            AValue = 0;
            AType = CTSndCrParamType.Int;
            return Session != null && Session.GetParam(AID.ToString(), out AValue, out AType);
        }

        #endregion

        #region Lists and presets

        /// <summary>
        /// The battery's level range, from the BatteryLevel control.
        /// </summary>
        public bool GetBatteryInfo(MeltazoControlID AID, ref stBatteryInfo AInfo)
        {
            double Default, Min, Max, Step;
            uint Attribute;
            // Reads BatteryLevel's range whatever AID is. On failure AInfo is left as the caller
            // passed it.
            if (!GetParamInfoRange(MeltazoControlID.BatteryLevel, out Default, out Min, out Max, out Step, out Attribute)) return false;
            // The double bounds are truncated to int.
            AInfo.MaxLevel = (int)Max;
            AInfo.MinLevel = (int)Min;
            AInfo.StepSize = (int)Step;
            return true;
        }

        public bool GetMultiplexOutputsList(MeltazoControlID AID, List<CTSoundCore._stEnumMultiplexOutputsItemsData> AList)
        {
            CTSndCrSession Session = GetSession(AID);
            // The list is cleared only once the session offers the parameter, so a false result
            // keeps the caller's old contents. GetSpkEnhancementList clears first instead.
            if (Session == null || !Session.HasParam(AID.ToString())) return false;
            AList.Clear();
            Session.GetMultiplexOutputs(AList);
            return true;
        }

        public bool GetSpkConfigList(MeltazoControlID AID, List<CTSoundCore._stEnumSpeakerConfigData> AList)
        {
            CTSndCrSession Session = GetSession(AID);
            if (Session == null || !Session.HasParam(AID.ToString())) return false;
            AList.Clear();
            Session.GetSpeakerConfigs(AList);
            return true;
        }

        public bool GetSpkEnhancementList(MeltazoControlID AID, List<CTSoundCore._stEnumSpeakerEnhancementPreset> AList, uint ASpkConfig)
        {
            CTSndCrSession Session = GetSession(AID);
            // The list is cleared before the session check, so a false result leaves it empty.
            AList.Clear();
            return Session != null && Session.GetEnhancementPresets(ASpkConfig, AList);
        }

        public bool GetParamSpkEnhancementPreset(MeltazoControlID AID, uint ASpkConfig, out uint APreset)
        {
            CTSndCrSession Session = GetSession(AID);
            APreset = 0;
            return Session != null && Session.GetEnhancementPreset(ASpkConfig, out APreset);
        }

        public bool SetParamSpkEnhancementPreset(MeltazoControlID AID, uint APreset, uint ASpkConfig)
        {
            CTSndCrSession Session = GetSession(AID);
            return Session != null && Session.SetEnhancementPreset(APreset, ASpkConfig);
        }

        /// <summary>
        /// Standard presets then custom ones; a custom preset carries its name.
        /// </summary>
        public bool GetPresetList(MeltazoControlID AID, List<stEnumPresetData> AList)
        {
            CTSndCrSession Session = GetSession(AID);
            List<CTSndCrPreset> Presets = new List<CTSndCrPreset>();
            // The caller's list is replaced only after GetPresets succeeds.
            if (Session == null || !Session.GetPresets(AID.ToString(), Presets)) return false;
            AList.Clear();
            foreach (CTSndCrPreset Preset in Presets)
            {
                stEnumPresetData Data = new stEnumPresetData();
                Data.presetInfo.presetId = Preset.ID;
                Data.presetInfo.presetType = Preset.IsCustom ? etPresetType.ePresetType_Custom : etPresetType.ePresetType_Standard;
                // Appending the NUL character gives a NUL-terminated array. A null Name
                // concatenates as empty, which leaves a single NUL.
                Data.presetInfo.presetName = (Preset.Name + "\0").ToCharArray();
                AList.Add(Data);
            }
            return true;
        }

        /// <summary>
        /// AValue is the active preset's ID, 0 when the values match no preset.
        /// </summary>
        public bool GetActivePreset(MeltazoControlID AID, out uint AValue)
        {
            return GetParamInt(AID, out AValue);
        }

        public bool SetActivePreset(MeltazoControlID AID, uint AValue)
        {
            return SetParamInt(AID, AValue);
        }

        public bool SavePreset(MeltazoControlID AID, string AName)
        {
            CTSndCrSession Session = GetSession(AID);
            // The checks run in order: with no session the method returns false before AName is
            // touched; otherwise a null name throws on Length, and a name that is too long fails
            // before it reaches the device.
            return Session != null && AName.Length <= MaxPresetChars && Session.SavePreset(AID.ToString(), AName);
        }

        public bool RemovePreset(MeltazoControlID AID, int AIndex)
        {
            CTSndCrSession Session = GetSession(AID);
            // AIndex goes straight to the session, with no range check here.
            return Session != null && Session.RemovePreset(AID.ToString(), AIndex);
        }

        #endregion

        #region Speaker test tones

        /// <summary>
        /// Sounds a test tone on the playback endpoint's channels in AChannelMask (CTSndCr.TST_BROADCAST bits).
        /// </summary>
        public bool StartTestTone(uint AChannelMask)
        {
            // SpkConfig is in group 6, so the tone always goes to the playback session.
            CTSndCrSession Session = GetSession(MeltazoControlID.SpkConfig);
            return Session != null && Session.StartTestTone(AChannelMask);
        }

        public bool StopTestTone()
        {
            CTSndCrSession Session = GetSession(MeltazoControlID.SpkConfig);
            if (Session == null) return false;
            // Returns true whenever a playback session exists, because StopTestTone reports
            // nothing back.
            Session.StopTestTone();
            return true;
        }

        #endregion
    }
}
