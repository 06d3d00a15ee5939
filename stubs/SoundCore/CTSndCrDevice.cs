// Stand-in for the device's Sound Core library (device API): a simulated audio device with a playback
// and a recording endpoint. Features, parameters (value, default, min, max, step), presets (standard
// and custom), speaker configurations, multiplex outputs, speaker enhancement presets, the context and
// the control permission live in memory. Sets are range-checked and every change is reported to the
// sessions open on the endpoint, as the driver would. Test tones are recorded, not played.
// Like the real device, it keeps what the program sets between runs: parameter values (the speaker
// configuration among them), active and custom presets, enhancement presets and the context are saved
// to a file on every change and loaded when the device is created (the first session opens after none
// was open). The file is the one MELTAZO_DEVICE_FILE names, else SimulatedAudioDevice\Device.txt in
// the user's local application data.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Meltazo;

namespace CTSndCrLib
{
    /// <summary>Called for every change of the endpoint: the parameter's name and its new value as 32 bits.</summary>
    public delegate void CTSndCrNotifyProc(CTSoundCore._etEventMask AEventMask, string AParamName, uint AValue, string AEndpointID);

    public enum CTSndCrParamType
    {
        Bool,
        Int,
        Float,
    }

    public class CTSndCrPreset
    {
        public int ID;
        public bool IsCustom;
        public string Name;
        internal double[] Values;
    }

    internal class CTSndCrParam
    {
        public CTSndCrParamType Type;
        public double Value, Default, Min, Max, Step;
    }

    internal class CTSndCrPresetGroup
    {
        public string[] Params;
        public int StandardCount;
        public uint Active;
        public List<CTSndCrPreset> Custom = new List<CTSndCrPreset>();
    }

    internal class CTSndCrEndpoint
    {
        public string ID;
        public List<CTSoundCore._etFeature> Features = new List<CTSoundCore._etFeature>();
        public Dictionary<string, CTSndCrParam> Params = new Dictionary<string, CTSndCrParam>();
        public Dictionary<string, CTSndCrPresetGroup> Presets = new Dictionary<string, CTSndCrPresetGroup>();
        public uint[] SpeakerConfigs = new uint[0];
        public uint[] MultiplexOutputs = new uint[0];
        public Dictionary<uint, string[]> Enhancements = new Dictionary<uint, string[]>();
        public Dictionary<uint, uint> ActiveEnhancement = new Dictionary<uint, uint>();
        public CTSoundCore._etContext Context = CTSoundCore._etContext.ETCONTEXT_ENTERTAINMENT;
        public CTSndCrSession ControlHolder;
        public uint TestToneMask;
        public List<CTSndCrSession> Sessions = new List<CTSndCrSession>();

        public void Add(string AName, CTSndCrParamType AType, double ADefault, double AMin, double AMax, double AStep)
        {
            Params[AName] = new CTSndCrParam { Type = AType, Value = ADefault, Default = ADefault, Min = AMin, Max = AMax, Step = AStep };
        }
    }

    /// <summary>
    /// A client's session on one endpoint of the simulated device.
    /// </summary>
    public class CTSndCrSession
    {
        /// <summary>Environment variable naming the file the device keeps its settings in.</summary>
        public const string StateFileVariable = "MELTAZO_DEVICE_FILE";

        private static readonly object DeviceLock = new object();
        private static List<CTSndCrEndpoint> Endpoints;
        private static string StateFile;

        private readonly CTSndCrEndpoint Endpoint;
        private readonly CTSndCrNotifyProc NotifyProc;

        public string EndpointID { get { return Endpoint.ID; } }

        private CTSndCrSession(CTSndCrEndpoint AEndpoint, CTSndCrNotifyProc AProc)
        {
            Endpoint = AEndpoint;
            NotifyProc = AProc;
        }

        /// <summary>Opens a session; null when the driver CLSID or the endpoint is not this device's.</summary>
        public static CTSndCrSession Open(string ACLSID, string AEndpointID, CTSndCrNotifyProc AProc)
        {
            if (!string.Equals(ACLSID, CTSoundCoreDevice.CLSID, StringComparison.OrdinalIgnoreCase)) return null;
            lock (DeviceLock)
            {
                if (Endpoints == null) CreateDevice();
                CTSndCrEndpoint ep = Endpoints.Find(e => string.Equals(e.ID, AEndpointID, StringComparison.OrdinalIgnoreCase));
                if (ep == null) return null;
                CTSndCrSession s = new CTSndCrSession(ep, AProc);
                ep.Sessions.Add(s);
                return s;
            }
        }

        public void Close()
        {
            lock (DeviceLock)
            {
                Endpoint.Sessions.Remove(this);
                if (Endpoint.ControlHolder == this) Endpoint.ControlHolder = null;
                if (Endpoints != null && Endpoints.All(e => e.Sessions.Count == 0)) Endpoints = null;
            }
        }

        public bool HasFeature(CTSoundCore._etFeature AFeature)
        {
            return Endpoint.Features.Contains(AFeature);
        }

        /// <summary>True for a parameter, a preset group's controls ("&lt;group&gt;ActivePreset", ...) or a list of this endpoint.</summary>
        public bool HasParam(string AName)
        {
            if (Endpoint.Params.ContainsKey(AName) || FindPresetGroup(AName) != null) return true;
            if (AName == "SpkEnumSpkConfig") return Endpoint.SpeakerConfigs.Length > 0;
            if (AName == "SpkEnumMultiplexOutputs") return Endpoint.MultiplexOutputs.Length > 0;
            if (AName == "SpkEnumSpkEnhancementPreset" || AName == "SpkEnhancementPreset") return Endpoint.Enhancements.Count > 0;
            return false;
        }

        /// <summary>A parameter's value; a preset group's "ActivePreset" gives the active preset's ID (0 = none).</summary>
        public bool GetParam(string AName, out double AValue, out CTSndCrParamType AType)
        {
            lock (DeviceLock)
            {
                AValue = 0;
                AType = CTSndCrParamType.Int;
                CTSndCrParam p;
                if (Endpoint.Params.TryGetValue(AName, out p))
                {
                    AValue = p.Value;
                    AType = p.Type;
                    return true;
                }
                CTSndCrPresetGroup g = FindPresetGroup(AName);
                if (g == null || !AName.EndsWith("ActivePreset")) return false;
                AValue = g.Active;
                return true;
            }
        }

        public bool GetParamRange(string AName, out double ADefault, out double AMin, out double AMax, out double AStep, out CTSndCrParamType AType)
        {
            CTSndCrParam p;
            bool found = Endpoint.Params.TryGetValue(AName, out p);
            ADefault = found ? p.Default : 0;
            AMin = found ? p.Min : 0;
            AMax = found ? p.Max : 0;
            AStep = found ? p.Step : 0;
            AType = found ? p.Type : CTSndCrParamType.Int;
            return found;
        }

        /// <summary>
        /// Sets a parameter; refused outside its range (SpkConfig: not a listed configuration). Setting
        /// a "&lt;group&gt;ActivePreset" selects that preset. Changing a preset's parameter leaves the preset.
        /// </summary>
        public bool SetParam(string AName, double AValue)
        {
            List<KeyValuePair<string, double>> changes = new List<KeyValuePair<string, double>>();
            lock (DeviceLock)
            {
                CTSndCrParam p;
                if (Endpoint.Params.TryGetValue(AName, out p))
                {
                    if (!(AValue >= p.Min && AValue <= p.Max)) return false;
                    if (AName == "SpkConfig" && Array.IndexOf(Endpoint.SpeakerConfigs, (uint)AValue) < 0) return false;
                    if (p.Value == AValue) return true;
                    p.Value = AValue;
                    changes.Add(new KeyValuePair<string, double>(AName, AValue));
                    foreach (KeyValuePair<string, CTSndCrPresetGroup> g in Endpoint.Presets)
                    {
                        if (g.Value.Active != 0 && Array.IndexOf(g.Value.Params, AName) >= 0)
                        {
                            g.Value.Active = 0;
                            changes.Add(new KeyValuePair<string, double>(g.Key + "ActivePreset", 0));
                        }
                    }
                }
                else
                {
                    string group = PresetGroupName(AName);
                    if (group == null || !AName.EndsWith("ActivePreset")) return false;
                    if (!SelectPreset(group, (uint)AValue, changes)) return false;
                }
                SaveDevice();
            }
            Notify(CTSoundCore._etEventMask.ETVM_PARAMETER, changes);
            return true;
        }

        /// <summary>Standard presets (IDs 1..n) then custom ones (IDs from 101) of the preset group of control AName.</summary>
        public bool GetPresets(string AName, List<CTSndCrPreset> AList)
        {
            lock (DeviceLock)
            {
                CTSndCrPresetGroup g = FindPresetGroup(AName);
                if (g == null) return false;
                for (int i = 1; i <= g.StandardCount; i++)
                    AList.Add(new CTSndCrPreset { ID = i, Name = "" });
                AList.AddRange(g.Custom);
                return true;
            }
        }

        /// <summary>Saves the current values of control AControl's preset group as a custom preset and makes it active.</summary>
        public bool SavePreset(string AControl, string AName)
        {
            List<KeyValuePair<string, double>> changes = new List<KeyValuePair<string, double>>();
            lock (DeviceLock)
            {
                string AGroup = PresetGroupName(AControl);
                if (AGroup == null || string.IsNullOrEmpty(AName)) return false;
                CTSndCrPresetGroup g = Endpoint.Presets[AGroup];
                int id = 101;
                foreach (CTSndCrPreset c in g.Custom) id = Math.Max(id, c.ID + 1);
                double[] values = new double[g.Params.Length];
                for (int i = 0; i < values.Length; i++) values[i] = Endpoint.Params[g.Params[i]].Value;
                g.Custom.Add(new CTSndCrPreset { ID = id, IsCustom = true, Name = AName, Values = values });
                g.Active = (uint)id;
                changes.Add(new KeyValuePair<string, double>(AGroup + "SavePreset", id));
                changes.Add(new KeyValuePair<string, double>(AGroup + "ActivePreset", id));
                SaveDevice();
            }
            Notify(CTSoundCore._etEventMask.ETVM_ENUMLIST_CHANGED, changes.GetRange(0, 1));
            Notify(CTSoundCore._etEventMask.ETVM_PARAMETER, changes.GetRange(1, 1));
            return true;
        }

        /// <summary>Removes a custom preset of control AControl's preset group; an active one leaves the group without a preset.</summary>
        public bool RemovePreset(string AControl, int AID)
        {
            List<KeyValuePair<string, double>> changes = new List<KeyValuePair<string, double>>();
            lock (DeviceLock)
            {
                string AGroup = PresetGroupName(AControl);
                if (AGroup == null) return false;
                CTSndCrPresetGroup g = Endpoint.Presets[AGroup];
                if (g.Custom.RemoveAll(c => c.ID == AID) == 0) return false;
                changes.Add(new KeyValuePair<string, double>(AGroup + "RemovePreset", AID));
                if (g.Active == (uint)AID)
                {
                    g.Active = 0;
                    changes.Add(new KeyValuePair<string, double>(AGroup + "ActivePreset", 0));
                }
                SaveDevice();
            }
            Notify(CTSoundCore._etEventMask.ETVM_ENUMLIST_CHANGED, changes.GetRange(0, 1));
            Notify(CTSoundCore._etEventMask.ETVM_PARAMETER, changes.GetRange(1, changes.Count - 1));
            return true;
        }

        public void GetSpeakerConfigs(List<CTSoundCore._stEnumSpeakerConfigData> AList)
        {
            foreach (uint m in Endpoint.SpeakerConfigs)
                AList.Add(new CTSoundCore._stEnumSpeakerConfigData { speakerMask = m });
        }

        public void GetMultiplexOutputs(List<CTSoundCore._stEnumMultiplexOutputsItemsData> AList)
        {
            foreach (uint m in Endpoint.MultiplexOutputs)
                AList.Add(new CTSoundCore._stEnumMultiplexOutputsItemsData { dwItem = m });
        }

        /// <summary>The enhancement presets of a speaker configuration; false when it has none.</summary>
        public bool GetEnhancementPresets(uint ASpeakerConfig, List<CTSoundCore._stEnumSpeakerEnhancementPreset> AList)
        {
            string[] names;
            if (!Endpoint.Enhancements.TryGetValue(ASpeakerConfig, out names)) return false;
            for (uint i = 0; i < names.Length; i++)
            {
                CTSoundCore._stEnumSpeakerEnhancementPreset item = new CTSoundCore._stEnumSpeakerEnhancementPreset();
                item.SEPreset.speakerConfig = ASpeakerConfig;
                item.SEPreset.index = i;
                item.displayName = (names[i] + "\0").ToCharArray();
                item.imageFile = "\0".ToCharArray();
                AList.Add(item);
            }
            return true;
        }

        public bool GetEnhancementPreset(uint ASpeakerConfig, out uint AIndex)
        {
            lock (DeviceLock)
                return Endpoint.ActiveEnhancement.TryGetValue(ASpeakerConfig, out AIndex);
        }

        public bool SetEnhancementPreset(uint AIndex, uint ASpeakerConfig)
        {
            string[] names;
            if (!Endpoint.Enhancements.TryGetValue(ASpeakerConfig, out names) || AIndex >= names.Length) return false;
            lock (DeviceLock)
            {
                Endpoint.ActiveEnhancement[ASpeakerConfig] = AIndex;
                SaveDevice();
            }
            Notify(CTSoundCore._etEventMask.ETVM_PARAMETER, new List<KeyValuePair<string, double>> { new KeyValuePair<string, double>("SpkEnhancementPreset", AIndex) });
            return true;
        }

        public CTSoundCore._etContext Context { get { return Endpoint.Context; } }

        public bool SetContext(CTSoundCore._etContext AContext)
        {
            if (!Enum.IsDefined(typeof(CTSoundCore._etContext), AContext)) return false;
            lock (DeviceLock)
            {
                Endpoint.Context = AContext;
                SaveDevice();
            }
            Notify(CTSoundCore._etEventMask.ETVM_MODE, new List<KeyValuePair<string, double>> { new KeyValuePair<string, double>("", (uint)AContext) });
            return true;
        }

        public bool HasControl { get { return Endpoint.ControlHolder == this; } }

        /// <summary>
        /// Takes (AState true) or gives up control of the endpoint. Taking it from another session
        /// tells that session "DeviceControlPermissionState" = 0.
        /// </summary>
        public bool RequestControl(bool AState)
        {
            CTSndCrSession previous = null;
            lock (DeviceLock)
            {
                if (!AState)
                {
                    if (Endpoint.ControlHolder == this) Endpoint.ControlHolder = null;
                    return true;
                }
                if (Endpoint.ControlHolder != this) previous = Endpoint.ControlHolder;
                Endpoint.ControlHolder = this;
            }
            if (previous != null && previous.NotifyProc != null)
                previous.NotifyProc(CTSoundCore._etEventMask.ETVM_PARAMETER, "DeviceControlPermissionState", 0, EndpointID);
            return true;
        }

        /// <summary>Starts a test tone on the channels of the mask (CTSndCr.TST_BROADCAST bits); it is recorded, not played.</summary>
        public bool StartTestTone(uint AChannelMask)
        {
            if (!HasParam("SpkConfig")) return false;
            Endpoint.TestToneMask = AChannelMask;
            return true;
        }

        public void StopTestTone()
        {
            Endpoint.TestToneMask = 0;
        }

        /// <summary>The channels of the test tone now sounding (0 = none).</summary>
        public uint TestToneMask { get { return Endpoint.TestToneMask; } }

        /// <summary>Factory state: default values, no custom presets, first enhancement presets.</summary>
        public void RestoreDefaults()
        {
            List<KeyValuePair<string, double>> changes = new List<KeyValuePair<string, double>>();
            lock (DeviceLock)
            {
                foreach (KeyValuePair<string, CTSndCrParam> p in Endpoint.Params)
                {
                    if (p.Value.Value == p.Value.Default) continue;
                    p.Value.Value = p.Value.Default;
                    changes.Add(new KeyValuePair<string, double>(p.Key, p.Value.Default));
                }
                foreach (KeyValuePair<string, CTSndCrPresetGroup> g in Endpoint.Presets)
                {
                    g.Value.Custom.Clear();
                    g.Value.Active = 0;
                    changes.Add(new KeyValuePair<string, double>(g.Key + "ActivePreset", 0));
                }
                Endpoint.ActiveEnhancement.Clear();
                SaveDevice();
            }
            Notify(CTSoundCore._etEventMask.ETVM_PARAMETER, changes);
        }

        private CTSndCrPresetGroup FindPresetGroup(string AName)
        {
            string group = PresetGroupName(AName);
            return group == null ? null : Endpoint.Presets[group];
        }

        private string PresetGroupName(string AName)
        {
            foreach (string suffix in new[] { "ActivePreset", "EnumPreset", "SavePreset", "RemovePreset" })
            {
                if (AName.EndsWith(suffix) && Endpoint.Presets.ContainsKey(AName.Substring(0, AName.Length - suffix.Length)))
                    return AName.Substring(0, AName.Length - suffix.Length);
            }
            return null;
        }

        /// <summary>
        /// A standard preset n sets parameter i to a shape computed from n and i within the range;
        /// preset 1 is the defaults. A custom preset sets its saved values.
        /// </summary>
        private bool SelectPreset(string AGroup, uint AID, List<KeyValuePair<string, double>> AChanges)
        {
            CTSndCrPresetGroup g = Endpoint.Presets[AGroup];
            CTSndCrPreset custom = g.Custom.Find(c => c.ID == AID);
            if (custom == null && (AID < 1 || AID > g.StandardCount)) return false;
            for (int i = 0; i < g.Params.Length; i++)
            {
                CTSndCrParam p = Endpoint.Params[g.Params[i]];
                double v = custom != null ? custom.Values[i]
                    : Math.Round(Math.Max(p.Min, Math.Min(p.Max, p.Default + Math.Sin((AID - 1) * (i + 1)) * (p.Max - p.Min) / 4)) / p.Step) * p.Step;
                if (p.Value == v) continue;
                p.Value = v;
                AChanges.Add(new KeyValuePair<string, double>(g.Params[i], v));
            }
            g.Active = AID;
            AChanges.Add(new KeyValuePair<string, double>(AGroup + "ActivePreset", AID));
            return true;
        }

        private void Notify(CTSoundCore._etEventMask AMask, List<KeyValuePair<string, double>> AChanges)
        {
            List<CTSndCrSession> sessions;
            lock (DeviceLock)
                sessions = new List<CTSndCrSession>(Endpoint.Sessions);
            foreach (KeyValuePair<string, double> c in AChanges)
            {
                CTSndCrParam p;
                uint bits = Endpoint.Params.TryGetValue(c.Key, out p) && p.Type == CTSndCrParamType.Float
                    ? BitConverter.ToUInt32(BitConverter.GetBytes((float)c.Value), 0) : (uint)c.Value;
                foreach (CTSndCrSession s in sessions)
                {
                    if (s.NotifyProc != null) s.NotifyProc(AMask, c.Key, bits, EndpointID);
                }
            }
        }

        /// <summary>
        /// Creates the endpoints with their factory settings, then applies what the file kept. A line
        /// is "&lt;endpoint&gt; param|active|enhancement|context &lt;key&gt; &lt;value&gt;" or
        /// "&lt;endpoint&gt; custom &lt;group&gt; &lt;id&gt; &lt;values, comma-separated&gt; &lt;name&gt;"; a line
        /// that names nothing this device has, or a value out of range, is passed over.
        /// </summary>
        private static void CreateDevice()
        {
            Endpoints = new List<CTSndCrEndpoint> { CreatePlayback(), CreateRecording() };
            StateFile = Environment.GetEnvironmentVariable(StateFileVariable) ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SimulatedAudioDevice", "Device.txt");
            if (!File.Exists(StateFile)) return;
            foreach (string line in File.ReadAllLines(StateFile))
            {
                string[] f = line.Split(new[] { ' ' }, 6);
                CTSndCrEndpoint ep = f.Length < 4 ? null : Endpoints.Find(e => e.ID == f[0]);
                CTSndCrParam p;
                CTSndCrPresetGroup g;
                uint key;
                if (ep == null) continue;
                if (f[1] == "param" && ep.Params.TryGetValue(f[2], out p))
                {
                    double v = double.Parse(f[3], CultureInfo.InvariantCulture);
                    if (v >= p.Min && v <= p.Max) p.Value = v;
                }
                else if (f[1] == "active" && ep.Presets.TryGetValue(f[2], out g))
                    g.Active = uint.Parse(f[3]);
                else if (f[1] == "custom" && f.Length == 6 && ep.Presets.TryGetValue(f[2], out g))
                    g.Custom.Add(new CTSndCrPreset { ID = int.Parse(f[3]), IsCustom = true, Name = f[5],
                        Values = f[4].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray() });
                else if (f[1] == "enhancement" && uint.TryParse(f[2], out key) && ep.Enhancements.ContainsKey(key))
                    ep.ActiveEnhancement[key] = uint.Parse(f[3]);
                else if (f[1] == "context")
                    ep.Context = (CTSoundCore._etContext)int.Parse(f[3]);
            }
        }

        /// <summary>Writes what the program has set on every endpoint to the file, as CreateDevice reads it.</summary>
        private static void SaveDevice()
        {
            List<string> lines = new List<string>();
            foreach (CTSndCrEndpoint ep in Endpoints)
            {
                foreach (KeyValuePair<string, CTSndCrParam> p in ep.Params)
                    lines.Add(ep.ID + " param " + p.Key + " " + p.Value.Value.ToString("R", CultureInfo.InvariantCulture));
                foreach (KeyValuePair<string, CTSndCrPresetGroup> g in ep.Presets)
                {
                    lines.Add(ep.ID + " active " + g.Key + " " + g.Value.Active);
                    foreach (CTSndCrPreset c in g.Value.Custom)
                        lines.Add(ep.ID + " custom " + g.Key + " " + c.ID + " "
                            + string.Join(",", c.Values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))) + " " + c.Name);
                }
                foreach (KeyValuePair<uint, uint> e in ep.ActiveEnhancement)
                    lines.Add(ep.ID + " enhancement " + e.Key + " " + e.Value);
                lines.Add(ep.ID + " context - " + (int)ep.Context);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
            File.WriteAllLines(StateFile, lines);
        }

        private static CTSndCrEndpoint CreatePlayback()
        {
            CTSndCrEndpoint ep = new CTSndCrEndpoint { ID = CTSoundCoreDevice.PlaybackEndpointID };
            ep.Features.AddRange(new[] {
                CTSoundCore._etFeature.ETFEATURETHXTEMPLATE1, CTSoundCore._etFeature.ETFEATURETHXTEMPLATE3,
                CTSoundCore._etFeature.ETFEATURETHXTEMPLATE4, CTSoundCore._etFeature.ETFEATURETHXTEMPLATE5,
                CTSoundCore._etFeature.ETFEATURETHXTEMPLATE6, CTSoundCore._etFeature.ETFEATURETHXTEMPLATE7,
                CTSoundCore._etFeature.ETFEATURETHXTEMPLATE9, CTSoundCore._etFeature.ETFEATURETEMPLATENAME_Peak10Band,
                CTSoundCore._etFeature.ETFEATURETEMPLATENAME_EAXReverb, CTSoundCore._etFeature.ETFEATURETEMPLATENAME_EAX3Reverb });
            CTSndCrParamType B = CTSndCrParamType.Bool, I = CTSndCrParamType.Int, F = CTSndCrParamType.Float;
            ep.Add("BatteryLevel", I, 5, 0, 5, 1);
            ep.Add("BatteryStatus", I, 0, 0, 3, 1);
            ep.Add("ScoutModeOnOff", B, 0, 0, 1, 1);
            ep.Add("THXMasterOnOff", B, 1, 0, 1, 1);
            ep.Add("THXSurroundEnable", B, 0, 0, 1, 1);
            ep.Add("THXSurroundValue", F, 0.5, 0, 1, 0.01);
            ep.Add("THXSurroundActiveType", I, 0, 0, 1, 1);
            ep.Add("THXCrystalEnable", B, 0, 0, 1, 1);
            ep.Add("THXCrystalValue", F, 0.5, 0, 1, 0.01);
            ep.Add("THXBassEnable", B, 0, 0, 1, 1);
            ep.Add("THXBassValue", F, 50, 0, 100, 1);
            ep.Add("THXBassFreqValue", F, 80, 50, 250, 10);
            ep.Add("THXSmrtVolEnable", B, 0, 0, 1, 1);
            ep.Add("THXSmrtVolValue", F, 0.5, 0, 1, 0.01);
            ep.Add("THXSmrtVolMode", I, 0, 0, 2, 1);
            ep.Add("THXDlgPlusEnable", B, 0, 0, 1, 1);
            ep.Add("THXDlgPlusValue", F, 0.5, 0, 1, 0.01);
            ep.Add("EAXEnvEnable", B, 0, 0, 1, 1);
            ep.Add("EAXEnvValue", F, 50, 0, 100, 1);
            ep.Add("EqualizerEnable", B, 0, 0, 1, 1);
            ep.Add("EqualizerPreamp", F, 0, -12, 12, 0.5);
            string[] bands = new string[10];
            for (int i = 0; i < 10; i++)
            {
                bands[i] = "EqualizerBand" + (i + 1);
                ep.Add(bands[i], F, 0, -12, 12, 0.5);
            }
            ep.Presets["Equalizer"] = new CTSndCrPresetGroup { Params = bands, StandardCount = 10 };
            ep.Presets["EAX3"] = new CTSndCrPresetGroup { Params = new string[0], StandardCount = 8 };
            // Speaker masks: one bit per channel (FL 0x1, FR 0x2, FC 0x4, LFE 0x8, RL 0x10, RR 0x20, SL 0x200,
            // SR 0x400), a layout's bits twice (low 12 bits and again from bit 12); stereo, quadraphonic,
            // 5.1, 7.1, headphone (0x80000000), 7.1 virtual (0x20000000 | 7.1).
            const uint Stereo = 0x3003, Headphone = 0x80000000;
            ep.SpeakerConfigs = new uint[] { Stereo, 0x33033, 0x60F60F, 0x63F63F, Headphone, 0x2063F63F };
            ep.Add("SpkConfig", I, Stereo, 0, uint.MaxValue, 1);
            ep.MultiplexOutputs = new uint[] { 1, 2 };
            ep.Add("SpkMultiplexOutput", I, 1, 0, 2, 1);
            ep.Add("SpkSwfMgtEnable", B, 0, 0, 1, 1);
            ep.Add("SpkSwfMgtFreqValue", F, 80, 50, 250, 10);
            ep.Add("SpkSwfBoostEnable", B, 0, 0, 1, 1);
            ep.Enhancements[Headphone] = new[] { "Standard", "Closed back", "Open back" };
            ep.Enhancements[Stereo] = new[] { "Standard", "Desktop", "Bookshelf" };
            foreach (string ch in new[] { "FrontLeft", "FrontRight", "FrontCenter", "LFE", "SurroundLeft", "SurroundRight", "RearLeft", "RearRight" })
            {
                ep.Add("SpkCalibrator" + ch + "Level", F, 0, -20, 20, 0.5);
                ep.Add("SpkCalibrator" + ch + "Delay", F, 0, 0, 0.1, 0.0001);
                ep.Add("SpkCalibrator" + ch + "Invert", B, 0, 0, 1, 1);
            }
            ep.Add("LightingAutoPulsate", B, 0, 0, 1, 1);
            ep.Add("LightingIntensity", I, 2, 0, 3, 1);
            ep.Add("LightingPulsation", I, 0, 0, 3, 1);
            return ep;
        }

        private static CTSndCrEndpoint CreateRecording()
        {
            CTSndCrEndpoint ep = new CTSndCrEndpoint { ID = CTSoundCoreDevice.RecordingEndpointID };
            ep.Features.Add(CTSoundCore._etFeature.ETFEATURETEMPLATENAME_VOICEFX);
            CTSndCrParamType F = CTSndCrParamType.Float;
            ep.Add("MicVoiceFXEnable", CTSndCrParamType.Bool, 0, 0, 1, 1);
            ep.Add("MicVoiceFXPitch", F, 0, -12, 12, 0.1);
            ep.Add("MicVoiceFXFormats", F, 0, -12, 12, 0.1);
            ep.Add("MicVoiceFXF1", F, 0, -1, 1, 0.01);
            ep.Add("MicVoiceFXF2", F, 0, -1, 1, 0.01);
            ep.Add("MicVoiceFXF3", F, 0, -1, 1, 0.01);
            ep.Add("MicVoiceFXQuiver", F, 0, 0, 1, 0.01);
            ep.Add("MicVoiceFXModulation", F, 0, 0, 1, 0.01);
            ep.Add("MicVoiceFXVariability", F, 0, 0, 1, 0.01);
            ep.Presets["MicVoiceFX"] = new CTSndCrPresetGroup
            {
                Params = new[] { "MicVoiceFXPitch", "MicVoiceFXFormats", "MicVoiceFXF1", "MicVoiceFXF2", "MicVoiceFXF3",
                    "MicVoiceFXQuiver", "MicVoiceFXModulation", "MicVoiceFXVariability" },
                StandardCount = 6,
            };
            return ep;
        }
    }
}
