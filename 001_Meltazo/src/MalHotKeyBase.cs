/*
 * Connects the native HKDetect.dll hotkey library to the app. It registers a press callback, reads
 * and writes the hotkey table, and turns presses into feature toggles or profile switches.
 * Constructing a HotKeyMgr initializes the library and sets the static CTHotKeyInitialized flag.
 * GetHotKeyList, SetHotKeyList and UnbindAllHotKey check that flag first, so without a
 * successfully initialized instance they return false. A press arrives as a pointer to a native
 * CTHOTKEY, is copied to a managed struct and dispatched by task ID to ReceiveCallback. HotKeyInfo
 * is the managed row for one hotkey, and its three profile selections live in statics shared by
 * all rows.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Meltazo
{
    /// <summary>
    /// Platform-invoke declarations for HKDetect.dll. All of them use Unicode, so strings cross the
    /// boundary as UTF-16.
    /// </summary>
    internal class HKDetectLibrary
    {
        /// <summary>
        /// Must match the native hotkey record field for field in order and size, because arrays of
        /// it are walked using Marshal.SizeOf as the stride. szEPID crosses as a pointer to a
        /// UTF-16 string, not as inline characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTHOTKEY
        {
            public uint nTaskID;
            public uint nRunTimeUniqueTaskID;
            public uint nModifiers;
            public uint nVirtKey;
            public uint nEnableKey;
            public uint nRegisterResult;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szEPID;
        } 
        
        /// <summary>
        /// A record count plus a pointer to that many contiguous CTHOTKEY records.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTHOTKEYCOLLECTION
        {
	        public uint dwCount;
	        public IntPtr pCTHotkeyArray;
        } 
        
        /// <summary>
        /// The longest endpoint ID that SetHotKeyList keeps before it cuts the string.
        /// </summary>
        public const int MAX_EPID_LEN = 260;
        
        /// <summary>
        /// The callback passed here must stay reachable for as long as the library may call it,
        /// which is why HotKeyMgr keeps it in a field.
        /// </summary>
        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public extern static int CTInitHotkey(UInt64 ddwAppFlag, CTHotkeyCallback lpfnHKCallback, int lpClientData);
        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public extern static int CTGetHotkey([MarshalAs(UnmanagedType.LPWStr)] string lpwszEndpointId, ref CTHOTKEYCOLLECTION pCTHotkeyCollection);
        /// <summary>
        /// Frees memory that the library filled in during CTGetHotkey, so every record has to be
        /// copied out before this call.
        /// </summary>
        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public extern static int CTReleaseHKInfo(ref CTHOTKEYCOLLECTION pCTHotkeyCollection);
        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public extern static int CTSetHotkey(ref CTHOTKEYCOLLECTION pCTHotkeyCollection);
        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public extern static int CTUnbindHotkey([MarshalAs(UnmanagedType.LPWStr)]string lpwszEndpointId, uint nTaskID);
        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public extern static int CTUninitHotkey();

        private const int CTHK_CALLBACKEVENT_HKPRESSED = 0x00000001;
        public delegate int CTHotkeyCallback(int eEvent, IntPtr pCTHotkey, int lpClientData);
        private const string DLL_HKDETECT = "HKDetect.dll";
    }

    /// <summary>
    /// The member names double as registry value names. ReceiveCallback and GetHotKeyList read a
    /// task's profile under ATaskID.ToString(), for example "Profile2", so renaming a member
    /// changes which value is read.
    /// </summary>
    public enum HotKeyTask //Should match with the definition from hotkey library
    {
        ScoutModeOn = 0,
        SBX = 1,
        VoiceFx = 2,
        Profile1 = 3,
        Profile2 = 4,
        Profile3 = 5,
    }

    internal class HotKeyMgr
    {
        /// <summary>
        /// Sound-core objects opened so far, one per endpoint ID. They are reused across presses
        /// and uninitialized together.
        /// </summary>
        List<SoundCoreObject> SndCoreCtrlList;

        /// <summary>
        /// Holds the delegate given to CTInitHotkey, so the garbage collector cannot reclaim it
        /// while native code still holds its function pointer.
        /// </summary>
        HKDetectLibrary.CTHotkeyCallback CTHotkeyCallbackProc;

        public static event HotKeyStatusChangedEventHandler HotKeyStatusChanged;

        /// <summary>
        /// Static so the static list methods can see it. Each HotKeyMgr constructor overwrites it
        /// with that instance's initialization result.
        /// </summary>
        static bool CTHotKeyInitialized = false;

        public HotKeyMgr()
        {
            SndCoreCtrlList = new List<SoundCoreObject>();
            // The delegate has to exist before InitializeCTHotkey runs, because that call passes
            // it to the library.
            CTHotkeyCallbackProc = new HKDetectLibrary.CTHotkeyCallback(CTHotkeyCallbackFunc);
            CTHotKeyInitialized = InitializeCTHotkey();
        }

        /// <summary>
        /// Uninitializes and drops every cached sound-core object. It then releases the native
        /// library, but only if initialization had succeeded.
        /// </summary>
        public void Uninitialize()
        {
            for (int itr = 0; itr < SndCoreCtrlList.Count; itr++)
            {
                SndCoreCtrlList[itr].Uninitialize();
            }

            SndCoreCtrlList.Clear();
            if (CTHotKeyInitialized)
                UninitializeCTHotkey();
        }

        /// <summary>
        /// Resolves the endpoint's sound-core object, then acts on the task. The three feature
        /// tasks read their on/off flag and write back its inverse. The profile tasks look up the
        /// profile display name stored under the task name and switch to that profile.
        /// </summary>
        public void ReceiveCallback(string AEndpointID, HotKeyTask ATaskID)
        {
            string CLSID = MalLgcyLib.GetMeltazoCLSID(AEndpointID);
            // Returns null when a new object fails to initialize; the toggle cases then have no
            // endpoint to change and do nothing.
            SoundCoreObject sndCoreCtrl = GetSoundCoreObject(CLSID, AEndpointID);

            switch (ATaskID)
            {
                case HotKeyTask.ScoutModeOn:
                    if (sndCoreCtrl != null)
                    {
                        bool Status;
                        sndCoreCtrl.GetParamBool(MeltazoControlID.ScoutModeOnOff, out Status);
                        sndCoreCtrl.SetParamBool(MeltazoControlID.ScoutModeOnOff, !Status);
                    }
                    break;
                
                case HotKeyTask.SBX:
                    if (sndCoreCtrl != null)
                    {
                        bool Status;
                        sndCoreCtrl.GetParamBool(MeltazoControlID.THXMasterOnOff, out Status);
                        sndCoreCtrl.SetParamBool(MeltazoControlID.THXMasterOnOff, !Status);
                    }
                    break;
                
                case HotKeyTask.VoiceFx:
                    if (sndCoreCtrl != null)
                    {
                        bool Status;
                        sndCoreCtrl.GetParamBool(MeltazoControlID.MicVoiceFXEnable, out Status);
                        sndCoreCtrl.SetParamBool(MeltazoControlID.MicVoiceFXEnable, !Status);
                    }
                    break;
                
                case HotKeyTask.Profile1:
                case HotKeyTask.Profile2:
                case HotKeyTask.Profile3:
                    {
                        List<MeltazoProfileInfo> pList = App.MalProMgrTemp.GetProfileList();
                        // Reads the profile display name saved for this task, using the task name
                        // as the value name and an empty default.
                        string pName = MeltazoUtil.GetCurrentUserRegistryKey("", ATaskID.ToString(), "");
                        for (int i = 0; i < pList.Count; i++)
                        {
                            if (pName == pList[i].DisplayName)
                            {
                                // SetProfileIndex takes a one-based position, so a name matching
                                // the third entry (i = 2) selects 3. GetHotKeyList reports the
                                // same match zero-based.
                                App.MalProMgrTemp.SetProfileIndex(i + 1);
                                break;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the native record the library points to, dispatches it and returns S_OK. eEvent
        /// and lpClientData are not read.
        /// </summary>
        private int CTHotkeyCallbackFunc(int eEvent, IntPtr ACTHotkey, int lpClientData)
        {
            HKDetectLibrary.CTHOTKEY HKData = (HKDetectLibrary.CTHOTKEY)Marshal.PtrToStructure(ACTHotkey, typeof(HKDetectLibrary.CTHOTKEY));
            // nTaskID is cast without a range check. A value outside HotKeyTask matches no case in
            // ReceiveCallback, so nothing happens.
            ReceiveCallback(HKData.szEPID, (HotKeyTask)HKData.nTaskID);
            return MalConst.S_OK;
        }
        /// <summary>
        /// Returns the cached object for AEndpointID or creates a new one. Only objects that
        /// finished initializing are cached, so an endpoint that fails is tried again on every
        /// press.
        /// </summary>
        private SoundCoreObject GetSoundCoreObject(string ACLSID, string AEndpointID)
        {
            for (int i = 0; i < SndCoreCtrlList.Count; i++)
            {
                if (SndCoreCtrlList[i].GetEndpointID == AEndpointID)
                {
                    return SndCoreCtrlList[i];
                }
            }

            SoundCoreObject sndCoreCtl = new SoundCoreObject(ACLSID, AEndpointID);
            if (sndCoreCtl.IsInitialized)
            {
                SndCoreCtrlList.Add(sndCoreCtl);
                return sndCoreCtl;
            }

            return null;
        }

        /// <summary>
        /// Parses a stored profile reference. "F" plus a number is a position in the profile list:
        /// with five profiles "F2" gives 2 and "F7" gives -1. "U" plus a name is matched only
        /// against non-standard profiles' display names, and because the loop never stops early,
        /// the last match wins. An empty string or any other prefix gives -1.
        /// </summary>
        public static int GetProfileSelectedIndex(string RegProfileID)
        {

            int index = -1;
            if (RegProfileID != "")
            {
                List<MeltazoProfileInfo> profileList = App.MalProMgrTemp.GetProfileList();
                if (RegProfileID[0] == 'F')
                {
                    RegProfileID = RegProfileID.Substring(1);
                    int i;
                    // Text that cannot be parsed becomes -1, the same sentinel used for no match.
                    if (!int.TryParse(RegProfileID, out i))
                        i = -1;

                    if (i != -1)
                        if (i < profileList.Count)
                        {
                            index = i;
                        }
                }
                else
                {
                    if (RegProfileID[0] == 'U')
                    {
                        RegProfileID = RegProfileID.Substring(1);

                        for (int j = 0; j < profileList.Count; j++)
                        {
                            if (profileList[j].ProfileType != MeltazoProfileType.ProfileTypeStandard)
                            {
                                if (RegProfileID == profileList[j].DisplayName)
                                {
                                    index = j;
                                }
                            }

                        }
                    }
                }
            }


            return index;
        }

        /// <summary>
        /// Reads every hotkey from the library (the endpoint argument is not used; null is passed)
        /// and copies the records to managed memory before releasing the native buffer. It then
        /// builds one HotKeyInfo per record and a parallel SelectedIndex array holding the profile
        /// each task is bound to. It returns false when the library is not initialized, the read
        /// fails or an exception occurs.
        /// </summary>
        public static bool GetHotKeyList(string AEndpointID, List<HotKeyInfo> AHKInfoList, ref int[] SelectedIndex)
        {
            AHKInfoList.Clear();
            bool RetVal = false;
            if (!CTHotKeyInitialized)
                return RetVal;

            HKDetectLibrary.CTHOTKEYCOLLECTION CTHStruct = new HKDetectLibrary.CTHOTKEYCOLLECTION();
            try
            {
                if (HKDetectLibrary.CTGetHotkey(null, ref CTHStruct) == MalConst.S_OK)
                {
                    IntPtr pData = CTHStruct.pCTHotkeyArray;
                    HKDetectLibrary.CTHOTKEY[] HotKeys = new HKDetectLibrary.CTHOTKEY[CTHStruct.dwCount];
                    // The records are contiguous; each step advances pData by the size of
                    // CTHOTKEY, which must equal the native record size.
                    for (int i = 0; i < (int)CTHStruct.dwCount; i++)
                    {
                        HotKeys[i] = (HKDetectLibrary.CTHOTKEY)Marshal.PtrToStructure(pData, typeof(HKDetectLibrary.CTHOTKEY));
                        pData = IntPtr.Add(pData, Marshal.SizeOf(HotKeys[i]));
                    }

                    // Called only after every record, including its endpoint string, has been
                    // copied into managed memory.
                    HKDetectLibrary.CTReleaseHKInfo(ref CTHStruct);

                    // Replaces the caller's array with a new one that lines up entry for entry
                    // with AHKInfoList.
                    SelectedIndex = new int[HotKeys.Length];


                    for (int i = 0; i < HotKeys.Length; i++)
                    {
                        HotKeyInfo HKItem = new HotKeyInfo();
                        List<MeltazoProfileInfo> profileList = App.MalProMgrTemp.GetProfileList();
                        string Feature = MeltazoUtil.GetCurrentUserRegistryKey("", ((HotKeyTask)HotKeys[i].nTaskID).ToString(), "");
                        if (Feature != "")
                        {
                            // Each non-matching profile writes -1 before the next one is tried, so
                            // the slot ends holding the first matching position or -1.
                            for (int j = 0; j < profileList.Count; j++)
                            {
                                if (Feature == profileList[j].DisplayName)
                                {
                                    SelectedIndex[i] = j;
                                    break;
                                }
                                else
                                {
                                    SelectedIndex[i] = -1;
                                }
                            }
                        }
                        else
                            SelectedIndex[i] = -1;

                        HKItem.TaskID = (HotKeyTask)HotKeys[i].nTaskID;
                        HKItem.ModifierKey = HotKeys[i].nModifiers;
                        // The library stores Win32 virtual-key codes while HotKeyInfo holds WPF
                        // Key values, converted here and converted back in SetHotKeyList.
                        HKItem.VirtualKey = (uint)System.Windows.Input.KeyInterop.KeyFromVirtualKey((int)HotKeys[i].nVirtKey);
                        HKItem.IsEnabled = (HotKeys[i].nEnableKey == 1);
                        HKItem.IsRegistered = HotKeys[i].nRegisterResult;
                        HKItem.EndpointID = HotKeys[i].szEPID;
                        AHKInfoList.Add(HKItem);
                    }
                    RetVal = true;
                }
                else
                    RetVal = false;
            }
            catch
            {
                // A failed read leaves the list empty, as every other failure does.
                AHKInfoList.Clear();
            }

            return RetVal;
        }
        /// <summary>
        /// Writes the whole hotkey table. It builds native records from AHKInfoList in unmanaged
        /// memory and calls CTSetHotkey. When the library returns the same count, its results,
        /// registration status included, are copied back into the list. After the call the native
        /// memory is released whether it succeeded or not, and HotKeyStatusChanged fires only on
        /// success.
        /// </summary>
        public static bool SetHotKeyList(string AEndpointID, List<HotKeyInfo> AHKInfoList)
        {
            bool RetVal = false;
            if (!CTHotKeyInitialized)
                return RetVal;

            HKDetectLibrary.CTHOTKEYCOLLECTION CTHStruct = new HKDetectLibrary.CTHOTKEYCOLLECTION();
            CTHStruct.dwCount = (uint)AHKInfoList.Count;

            // The shortened ID is used only for the status-changed event; each record's szEPID
            // comes from its own HotKeyInfo.
            if (AEndpointID.Length > HKDetectLibrary.MAX_EPID_LEN)
                AEndpointID = AEndpointID.Substring(0, HKDetectLibrary.MAX_EPID_LEN);


            HKDetectLibrary.CTHOTKEY[] HotKeys = new HKDetectLibrary.CTHOTKEY[AHKInfoList.Count];
            for (int i = 0; i < AHKInfoList.Count; i++)
            {
                HotKeys[i] = new HKDetectLibrary.CTHOTKEY();
                HotKeys[i].nTaskID = (uint)AHKInfoList[i].TaskID;
                HotKeys[i].nModifiers = AHKInfoList[i].ModifierKey;
                HotKeys[i].nVirtKey = (uint)System.Windows.Input.KeyInterop.VirtualKeyFromKey((System.Windows.Input.Key)AHKInfoList[i].VirtualKey);
                HotKeys[i].nEnableKey = AHKInfoList[i].IsEnabled ? (uint)1 : (uint)0;
                HotKeys[i].szEPID = AHKInfoList[i].EndpointID;
            }
            // An empty list sends a null array pointer with a count of 0.
            if (HotKeys.Length > 0)
            {
				// One block holds all the records, so they lie contiguously, laid out like the
				// array CTGetHotkey returns.
				CTHStruct.pCTHotkeyArray = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(HKDetectLibrary.CTHOTKEY)) * HotKeys.Length);
                IntPtr pData = CTHStruct.pCTHotkeyArray;
                for (int i = 0; i < HotKeys.Length; i++)
                {
                    // fDeleteOld is false because the memory is freshly allocated and holds no
                    // earlier strings. The native strings allocated for szEPID are released by
                    // DestroyStructure before FreeHGlobal.
                    Marshal.StructureToPtr(HotKeys[i], pData, false);
                    pData = IntPtr.Add(pData, Marshal.SizeOf(HotKeys[i]));
                }
            }
            else
            {
                CTHStruct.pCTHotkeyArray = IntPtr.Zero;
            }

            try
            {

                if (HKDetectLibrary.CTSetHotkey(ref CTHStruct) == MalConst.S_OK)
                {
                    // Results are copied back only when the library reports the same count that
                    // was sent, so pairing record i with list entry i stays valid.
                    if (CTHStruct.dwCount == HotKeys.Length)
                    {
                        IntPtr pData = CTHStruct.pCTHotkeyArray;
                        for (int i = 0; i < (int)CTHStruct.dwCount; i++)
                        {
                            HotKeys[i] = (HKDetectLibrary.CTHOTKEY)Marshal.PtrToStructure(pData, typeof(HKDetectLibrary.CTHOTKEY));
                            pData = IntPtr.Add(pData, Marshal.SizeOf(HotKeys[i]));
                        }
                        for (int i = 0; i < HotKeys.Length; i++)
                        {
                            AHKInfoList[i].TaskID = (HotKeyTask)HotKeys[i].nTaskID;
                            AHKInfoList[i].ModifierKey = HotKeys[i].nModifiers;
                            AHKInfoList[i].VirtualKey = (uint)System.Windows.Input.KeyInterop.KeyFromVirtualKey((int)HotKeys[i].nVirtKey);
                            AHKInfoList[i].IsEnabled = (HotKeys[i].nEnableKey == 1);
                            // Stores the library's registration result for the key as a raw number
                            // rather than a bool.
                            AHKInfoList[i].IsRegistered = HotKeys[i].nRegisterResult;
                            AHKInfoList[i].EndpointID = HotKeys[i].szEPID;
                        }
                    }
                    RetVal = true;
                }
                else
                    RetVal = false;

            }
            catch { }

            // DestroyStructure frees the endpoint strings that StructureToPtr allocated for each
            // record, before the block itself is freed.
            if (CTHStruct.pCTHotkeyArray != IntPtr.Zero)
            {
                for (int i = 0; i < HotKeys.Length; i++)
                    Marshal.DestroyStructure(IntPtr.Add(CTHStruct.pCTHotkeyArray, i * Marshal.SizeOf(typeof(HKDetectLibrary.CTHOTKEY))), typeof(HKDetectLibrary.CTHOTKEY));
                Marshal.FreeHGlobal(CTHStruct.pCTHotkeyArray);
            }

            if (RetVal)
                CallHotKeyStatusChanged(AEndpointID);

            return RetVal;
        }

        /// <summary>
        /// Asks the library to unbind for this endpoint, passing task ID 0. Both S_OK and S_FALSE
        /// count as success, and both notify listeners.
        /// </summary>
        public static bool UnbindAllHotKey(string AEndpointID)
        {
            if (!CTHotKeyInitialized)
                return false;

            try
            {
                int res = HKDetectLibrary.CTUnbindHotkey(AEndpointID, 0);
                if (res == MalConst.S_OK || res == MalConst.S_FALSE)
                {
                    CallHotKeyStatusChanged(AEndpointID);
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Does nothing when no handler is subscribed; otherwise handlers run synchronously on the
        /// caller's thread.
        /// </summary>
        static private void CallHotKeyStatusChanged(string AEndpointID)
        {
            if (HotKeyStatusChanged != null)
                HotKeyStatusChanged(AEndpointID);
        }

        /// <summary>
        /// Passes the product's supported-software flag and the stored delegate. Any exception,
        /// such as a missing DLL, is reported as a failure.
        /// </summary>
        bool InitializeCTHotkey()
        {
            try
            {
                return HKDetectLibrary.CTInitHotkey(ProductInfo.GetSupportedSoftwareFlag(), CTHotkeyCallbackProc, 0) == MalConst.S_OK;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns exceptions into false, the same way InitializeCTHotkey does.
        /// </summary>
        public bool UninitializeCTHotkey()
        {
            try
            {
                return HKDetectLibrary.CTUninitHotkey() == MalConst.S_OK;
            }
            catch
            {
                return false;
            }
        }
    }

    public class HotKeyInfo
    {
        /// <summary>
        /// Static, so every row's ProfileList returns this same list. It is null until something
        /// assigns it.
        /// </summary>
        public static List<MeltazoProfileInfo> PList;

        /// <summary>
        /// One selection per profile hotkey, shared by all rows through SelectedProfileIndex; -1
        /// means none.
        /// </summary>
        public static int PIndex1 = -1;
        public static int PIndex2 = -1;
        public static int PIndex3 = -1;

        uint m_ModifierProfileIndex;
        public uint ModifierProfileIndex
        {
            get { return m_ModifierProfileIndex; }
            set { m_ModifierProfileIndex = value; }
        }

        HotKeyTask m_TaskID;
        public HotKeyTask TaskID
        {
            get { return m_TaskID; }
            set { m_TaskID = value; }
        }

        /// <summary>
        /// Localized label for the task. A task value outside the enum gives an empty string.
        /// </summary>
        public string TaskName
        {
            get
            {
                switch (TaskID)
                {
                    case HotKeyTask.ScoutModeOn:
                        {
                            return MeltazoUtil.GetResourceString("resStrFtScoutMode");
                        }
                    case HotKeyTask.SBX:
                        {
                            return MeltazoUtil.GetResourceString("resStrFtSBXProStudio");
                        }
                    case HotKeyTask.VoiceFx:
                        {
                            return MeltazoUtil.GetResourceString("resStrProfileVoiceFX");
                        }
                    case HotKeyTask.Profile1:
                        return MeltazoUtil.GetResourceString("resStrHotKeyProfile1");
                    case HotKeyTask.Profile2:
                        return MeltazoUtil.GetResourceString("resStrHotKeyProfile2");
                    case HotKeyTask.Profile3:
                        return MeltazoUtil.GetResourceString("resStrHotKeyProfile3");
                    default:
                        break;
                }
                return "";
            }
        }

        uint m_ModifierKey;
        public uint ModifierKey
        {
            get { return m_ModifierKey; }
            set { m_ModifierKey = value; }
        }

        uint m_VirtualKey;
        public uint VirtualKey
        {
            get { return m_VirtualKey; }
            set { m_VirtualKey = value; }
        }

        /// <summary>
        /// Builds the display text in the fixed order Ctrl, Shift, Alt, then the key name. For
        /// example, MOD_CONTROL combined with MOD_ALT and Key.A gives "Ctrl + Alt + A" when those
        /// are the resource texts. When VirtualKey is 0, only the modifiers are returned, still
        /// ending in " + ".
        /// </summary>
        public string KeySequence
        {
            get
            {
                string val = "";
                if ((ModifierKey & HotKeyConst.MOD_CONTROL) != 0)
                {
                    val = Meltazo.MeltazoUtil.GetResourceString("resStrKeyCtrl") + " + ";
                }

                if ((ModifierKey & HotKeyConst.MOD_SHIFT) != 0)
                {
                    val += Meltazo.MeltazoUtil.GetResourceString("resStrKeyShift") + " + ";
                }

                if ((ModifierKey & HotKeyConst.MOD_ALT) != 0)
                {
                    val += Meltazo.MeltazoUtil.GetResourceString("resStrKeyAlt") + " + ";
                }
                if (VirtualKey == 0)
                    return val;
                else
                    return val + ((System.Windows.Input.Key)VirtualKey).ToString();
            }
        }

        bool m_IsEnabled;
        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set { m_IsEnabled = value; }
        }

        uint m_IsRegistered;
        public uint IsRegistered
        {
            get { return m_IsRegistered; }
            set { m_IsRegistered = value; }
        }

        string m_EndpointID;
        public string EndpointID
        {
            get { return m_EndpointID; }
            set { m_EndpointID = value; }
        }

        /// <summary>
        /// Reads and writes the static slot that belongs to this row's profile task. For other
        /// tasks the getter returns -1 and the setter does nothing.
        /// </summary>
        public int SelectedProfileIndex
        {
            get
            {
                switch (TaskID)
                {
                    case HotKeyTask.Profile1:
                        {
                            return PIndex1;
                        }
                    case HotKeyTask.Profile2:
                        {
                            return PIndex2;
                        }
                    case HotKeyTask.Profile3:
                        {
                            return PIndex3;
                        }
                    default:
                        return -1;
                }
            }
            set
            {
                switch (TaskID)
                {
                    case HotKeyTask.Profile1:
                        {
                            PIndex1 = value;
                        }
                        break;
                    case HotKeyTask.Profile2:
                        {
                            PIndex2 = value;
                        }
                        break;
                    case HotKeyTask.Profile3:
                        {
                            PIndex3 = value;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Visible only for the three profile tasks and Collapsed for every other task, as a value
        /// the UI can bind to.
        /// </summary>
        public System.Windows.Visibility HasProfile
        {
            get
            {
                if (TaskID == HotKeyTask.Profile1 || TaskID == HotKeyTask.Profile2 || TaskID == HotKeyTask.Profile3)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        public List<MeltazoProfileInfo> ProfileList
        {
            get
            {
                return PList;
            }
        }

    }
}
