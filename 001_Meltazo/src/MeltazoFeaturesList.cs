using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// The feature pages; each value indexes the main window's page array.
    /// </summary>
    public enum MeltazoFeaturesID
    {
        Profile,
        ProductPage,
        THXTruStudioPro,
        AdvanceFeatures,
        MicLineIn,
        Karaoke,
        HWSpkProfile,
        HWMicProfile,
        THXDemoPage,
        CrystalVoiceDemoPage,
        SBGamingPage
    }

    public enum MeltazoFeaturesListType
    {
        AllFeaturesList,
        PlaybackFeaturesList,
        RecordingFeaturesList,
        DeviceFeaturesList
    }

    public delegate void HideFeatureEventHandler(object sender, bool done);

    /// <summary>
    /// An entry of a feature list box.
    /// </summary>
    public class MeltazoFeaturesObject
    {
        public MeltazoFeaturesID ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The display names of the feature pages.
    /// </summary>
    public static class MeltazoFeaturesNameList
    {
        private static string[] Names = new string[MeltazoFeaturesList.TotalMeltazoFeaturesPage];

        /// <summary>
        /// Reads each name from its "resStrFt&lt;ID&gt;" string; with ALegacyNames the effects page
        /// keeps its older name (resStrFtTHXTruStudioPro), else it is resStrFtSBXProStudio.
        /// </summary>
        public static void InitializeFeatureNameList(bool ALegacyNames)
        {
            for (int i = 0; i < Names.Length; i++)
                Names[i] = MeltazoUtil.GetResourceString("resStrFt" + ((MeltazoFeaturesID)i).ToString());
            if (!ALegacyNames)
                Names[(int)MeltazoFeaturesID.THXTruStudioPro] = MeltazoUtil.GetResourceString("resStrFtSBXProStudio");
        }

        public static string GetFeatureName(MeltazoFeaturesID AID)
        {
            return Names[(int)AID] ?? "";
        }
    }

    /// <summary>
    /// The pages one list box offers (all, playback, recording or device pages), limited to those
    /// the device has (MeltazoUtil.HasFeaturesPage). FeaturesList holds the available pages,
    /// FeaturesObjectList the entries shown; a collapsed list shows none.
    /// </summary>
    public class MeltazoFeaturesList
    {
        public const int TotalMeltazoFeaturesPage = 11;

        public event HideFeatureEventHandler OnHideFeature;
        public event HideFeatureEventHandler OnShowFeature;

        public MeltazoFeaturesListType FeaturesListType { get; set; }
        public MeltazoFeaturesID[] FeaturesList { get; private set; }
        public ObservableCollection<MeltazoFeaturesObject> FeaturesObjectList { get; private set; }

        public MeltazoFeaturesList()
        {
            FeaturesList = new MeltazoFeaturesID[0];
            FeaturesObjectList = new ObservableCollection<MeltazoFeaturesObject>();
        }

        public void InitializeFeatures(Visibility AVisibility)
        {
            RefreshList(AVisibility);
        }

        public void RefreshList(Visibility AVisibility)
        {
            List<MeltazoFeaturesID> List = new List<MeltazoFeaturesID>();
            foreach (MeltazoFeaturesID ID in GetListTypeFeatures())
                if (MeltazoUtil.HasFeaturesPage(ID)) List.Add(ID);
            FeaturesList = List.ToArray();
            FeaturesObjectList.Clear();
            if (AVisibility == Visibility.Visible) AddAllFeatures();
        }

        public void ClearAllFeatures()
        {
            FeaturesList = new MeltazoFeaturesID[0];
            FeaturesObjectList.Clear();
        }

        public void ShowAllFeatures()
        {
            FeaturesObjectList.Clear();
            AddAllFeatures();
            if (OnShowFeature != null) OnShowFeature(this, true);
        }

        /// <summary>
        /// A selected group shows its pages; an unselected one hides them.
        /// </summary>
        public void SetGroupSelected(bool ASelected)
        {
            if (ASelected) ShowAllFeatures();
            else
            {
                FeaturesObjectList.Clear();
                if (OnHideFeature != null) OnHideFeature(this, true);
            }
        }

        private void AddAllFeatures()
        {
            foreach (MeltazoFeaturesID ID in FeaturesList)
                FeaturesObjectList.Add(new MeltazoFeaturesObject { ID = ID, Name = MeltazoFeaturesNameList.GetFeatureName(ID) });
        }

        private MeltazoFeaturesID[] GetListTypeFeatures()
        {
            switch (FeaturesListType)
            {
                case MeltazoFeaturesListType.PlaybackFeaturesList:
                    return new MeltazoFeaturesID[] { MeltazoFeaturesID.THXTruStudioPro, MeltazoFeaturesID.AdvanceFeatures };
                case MeltazoFeaturesListType.RecordingFeaturesList:
                    return new MeltazoFeaturesID[] { MeltazoFeaturesID.MicLineIn, MeltazoFeaturesID.Karaoke };
                case MeltazoFeaturesListType.DeviceFeaturesList:
                    return new MeltazoFeaturesID[] { MeltazoFeaturesID.Profile };
                default:
                    return new MeltazoFeaturesID[] { MeltazoFeaturesID.THXTruStudioPro, MeltazoFeaturesID.AdvanceFeatures,
                        MeltazoFeaturesID.MicLineIn, MeltazoFeaturesID.Karaoke, MeltazoFeaturesID.Profile };
            }
        }
    }
}
