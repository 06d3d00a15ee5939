/*
 * Wraps one HotKeyInfo as a bindable row for the hotkey list, exposing its task, enabled flag, key
 * values, profile choice and display colour as properties. The key setters write to the wrapped
 * info and raise PropertyChanged for HotKeySequence, which reads the info's KeySequence, so a
 * bound view re-reads the shown shortcut after each edit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;

namespace Meltazo
{
    /// <summary>
    /// Type for hotkey enabled
    /// </summary>
    public class HotKeyObject : INotifyPropertyChanged
    {

        public void AssignProfileList(List<MeltazoProfileInfo> tempList)
        {
            this.ProfileList = tempList;
        }

        /// <summary>
        /// Every row property reads from or writes to this info.
        /// </summary>
        private HotKeyInfo hkInfo;
        private List<MeltazoProfileInfo> ProfileList;

        public HotKeyObject(int AIndex, HotKeyInfo AHotKeyInfo)
        {
            Index = AIndex;
            hkInfo = AHotKeyInfo;
        }

        public int Index { get; set; }

        public HotKeyTask HotKeyTaskID
        {
            get { return hkInfo.TaskID; }
        }

        public bool HotKeyEnabled
        {
            get { return hkInfo.IsEnabled; }
        }

        public string HotKeyTaskName
        {
            get { return hkInfo.TaskName; }
        }

        public string HotKeySequence
        {
            get { return hkInfo.KeySequence; }
            // Writes from a binding are accepted and dropped; the shown text changes only through
            // the key setters.
            set { }
        }

        /// <summary>
        /// Raises no PropertyChanged, so a bound view is not told about changes made here.
        /// </summary>
        public int SelectedProfileIndex
        {
            get { return hkInfo.SelectedProfileIndex; }
            set
            {
                hkInfo.SelectedProfileIndex = value;
            }
        }

        public Visibility HasProfile
        {
            get { return hkInfo.HasProfile; }
        }

        public string[] CmbProfile
        {
            get
            {
                // Builds the combo items from the display names in the info's ProfileList, one
                // string per profile in list order.
                string[] cmblist = new string[hkInfo.ProfileList.Count];
                for (int i = 0; i < hkInfo.ProfileList.Count; i++)
                {
                    cmblist[i] = hkInfo.ProfileList[i].DisplayName.ToString();
                }
                return cmblist;
            }
        }


        public uint HotKeyModifierProfileIndex
        {
            get { return hkInfo.ModifierProfileIndex; }
            set
            {
                hkInfo.ModifierProfileIndex = value;
                OnPropertyChanged("HotKeySequence");
            }
        }

        public uint HotKeyModifierKey
        {
            get { return hkInfo.ModifierKey; }
            set
            {
                hkInfo.ModifierKey = value;
                OnPropertyChanged("HotKeySequence");
            }
        }

        public uint HotKeyVirtualKey
        {
            get { return hkInfo.VirtualKey; }
            set
            {
                hkInfo.VirtualKey = value;
                OnPropertyChanged("HotKeySequence");
            }
        }

        public SolidColorBrush HotKeyFontBrush
        {
            get
            {
                // S_OK and S_FALSE both get the fixed brush; any other registration result uses
                // the alert colour.
                if (hkInfo.IsRegistered == MalConst.S_OK || hkInfo.IsRegistered == MalConst.S_FALSE)
                    return (SolidColorBrush)((new BrushConverter()).ConvertFrom("#FF9D7427"));
                else
                    return MeltazoUtil.GetAlertTextColor();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
