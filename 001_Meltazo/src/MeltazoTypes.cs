/*
 * Declares the value types and callback signatures the program's parts share: product identities,
 * profile entries, device identity, update-download steps and media-player events. The
 * declarations hold data only and have no behaviour of their own.
 */
using System;
using System.Collections;

namespace Meltazo
{
    /// <summary>
    /// The products this program can be built as; ProductInfo picks one from the dat file.
    /// </summary>
    public enum MeltazoProductID
    {
        Meltazo,
        MORB,
        Saturn,
        SaturnSBX,
        Mercury,
        SBReconi,
        SBReconiSBX,
        Mars,
        Ironman,
        IronmanSBX,
        SW20,
        Zeta,
        U2,
        Uoke,
        C4,
        ESeries,
        RSeries,
        Ace,
        U1,
        SBX50,
        Vortex,
        ZxRi,
        MB5,
        HunterAnalog,
        HunterUSB,
        Apollo8,
        Apollo18,
        Apollo28
    }

    public enum MeltazoProfileType
    {
        ProfileTypeStandard,
        ProfileTypeCustom
    }

    /// <summary>
    /// One entry of the profile list. A default value (all fields empty) means "no profile".
    /// </summary>
    public struct MeltazoProfileInfo
    {
        /// <summary>
        /// The strings and the Hashtable are null in a default value, so code reading an entry must
        /// allow for null.
        /// </summary>
        public string ProfileFileName;
        public string DisplayName;
        public uint ID;
        public uint SubID;
        public Hashtable ContentXMLList;
        public string AvatarFileName;
        public MeltazoProfileType ProfileType;
    }

    /// <summary>
    /// GetSupportedDeviceList fills both fields with the adapter name, so DeviceID and DisplayName
    /// are equal for the devices it reports.
    /// </summary>
    public struct StDeviceInfo
    {
        public string DeviceID;
        public string DisplayName;
    }

    public enum DownloadUpdateStatus
    {
        /// <summary>
        /// Being the first member, Unknown is the value of any field of this type that was never
        /// set.
        /// </summary>
        Unknown,
        ProceedDownload,
        ProceedInstall,
        CancelDownload,
        CancelUpdate
    }

    public delegate void DownloadUpdateStatusChangedEvent(DownloadUpdateStatus AStatus);

    public delegate void HotKeyStatusChangedEventHandler(string AEndpointID);

    public enum MalCTMediaPlayerEventType
    {
        /// <summary>
        /// Unknown is also the default of an unset field of this type.
        /// </summary>
        Unknown,
        PlaybackStarted,
        PlaybackPaused,
        PlaybackStopped,
        PlaybackCompleted,
        PlaybackProgress,
        AudioSessionDeviceRemoved
    }

    public delegate void MalCTMediaPlayerEventDelegate(MalCTMediaPlayerEventType AEventType);
}
