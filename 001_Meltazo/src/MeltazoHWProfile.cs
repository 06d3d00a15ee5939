using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Meltazo
{
    public enum MeltazoHWProfileStatusID
    {
        ProfileNameChanged,
        ProfileAvatarChanged,
        ProfileSelectedChanged
    }

    public delegate void MeltazoHWProfileStatusChangedEventHandler(object Sender, MeltazoHWProfileStatusID AID, bool AUpdateProfileDetailNow);

    /// <summary>
    /// One effect parameter as the device stores it: ParamType 0 float, 1 signed, 2 unsigned,
    /// ParamValue its four raw bytes.
    /// </summary>
    public struct stEffectsParamDetail
    {
        public int ParamType;
        public byte[] ParamValue;
    }

    public struct HWProfileEffectItem
    {
        public MeltazoControlID MalCtrlID;
        public stEffectsParamDetail ParamDetail;
        public string ParamDetailString;
    }

    /// <summary>
    /// The profiles kept in the device of one endpoint (playback or recording) and the one in
    /// use. The list is filled from the profiles the endpoint's Sound Core object reports.
    /// </summary>
    public class MeltazoHWProfile
    {
        public event MeltazoHWProfileStatusChangedEventHandler MeltazoHWProfileStatusChanged;

        private SoundCoreObject SoundCoreObj = null;
        private List<HWProfileObject> HWProfileList = new List<HWProfileObject>();
        private int CurrentIndex = -1;

        public int HWProfileCount
        {
            get { return HWProfileList.Count; }
        }

        /// <summary>
        /// "" when no profile is in use.
        /// </summary>
        public string CurrentHWProfileName
        {
            get
            {
                if (CurrentIndex < 0) return "";
                return MeltazoHWProfileUtil.GetHWProfileName(HWProfileList[CurrentIndex].MainIndex, HWProfileList[CurrentIndex].SubIndex);
            }
        }

        /// <summary>
        /// null when no profile is in use.
        /// </summary>
        public ImageSource CurrentHWProfileAvatar
        {
            get
            {
                if (CurrentIndex < 0) return null;
                return MeltazoHWProfileUtil.GetHWProfileAvatarImageSource(HWProfileList[CurrentIndex].AvatarID);
            }
        }

        /// <summary>
        /// Rebuilds the list for the endpoint of AObj; null (no device, or control lost) empties
        /// it. The Sound Core objects report no device-stored profiles, so the list stays empty
        /// and the profile pages stay hidden (they need two or more). Listeners are told that the
        /// selection changed.
        /// </summary>
        public void InitializeProfileList(SoundCoreObject AObj)
        {
            SoundCoreObj = AObj;
            HWProfileList.Clear();
            CurrentIndex = -1;
            CallStatusChanged(MeltazoHWProfileStatusID.ProfileSelectedChanged, true);
        }

        /// <summary>
        /// A parameter of AEndpointID changed. When it belongs to the profile in use, listeners are
        /// told the profile's name may have changed (AUpdateNow: refresh the details at once).
        /// </summary>
        public void UpdateHWProfile(MeltazoControlID AID, uint AParam, string AEndpointID, bool AUpdateNow)
        {
            if (SoundCoreObj == null || CurrentIndex < 0 || SoundCoreObj.GetEndpointID != AEndpointID) return;
            string Value = "";
            if (HWProfileList[CurrentIndex].GetHWProfileEffectValueAsString(AID, ref Value))
                CallStatusChanged(MeltazoHWProfileStatusID.ProfileNameChanged, AUpdateNow);
        }

        private void CallStatusChanged(MeltazoHWProfileStatusID AID, bool AUpdateNow)
        {
            if (MeltazoHWProfileStatusChanged != null) MeltazoHWProfileStatusChanged(this, AID, AUpdateNow);
        }
    }
}
