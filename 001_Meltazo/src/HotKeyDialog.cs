/*
 * Lets the user view and edit six keyboard shortcuts for an endpoint in a modal WPF window, and
 * saves them through HotKeyMgr. UpdateHotKey stores the two endpoint IDs, fills the bound
 * collection through RefreshHotKeyList, sizes the pending profile-selection array to match, then
 * shows the dialog; it returns true only when saving succeeds. Key presses in a row's text box
 * write modifier and key values into that row's HotKeyObject, and key-up or focus loss clears any
 * half-entered combination. On save, CheckHotKeyList writes changed profile choices to the
 * registry, submits each complete combination and reports keys that failed to register; if saving
 * fails, the rows are reloaded from HotKeyMgr.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

using System.Collections.ObjectModel;
using System.Collections.Generic;




namespace Meltazo
{
    /// <summary>
    /// Interaction logic for HotKeyDialog.xaml
    /// </summary>
    public partial class HotKeyDialog : Window
    {
        /// <summary>
        /// Rows bound to lvHotKeyList; after RefreshHotKeyList it holds six entries in a fixed
        /// order, and every handler reads a control's Tag as a position in this list.
        /// </summary>
        private ObservableCollection<HotKeyObject> HotKeyObjectList;
        private string HotKeyEndpointID;
        /// <summary>
        /// Second endpoint: the VoiceFX row is saved with it, and it is cleared together with
        /// HotKeyEndpointID when no complete key is left or on unbind all.
        /// </summary>
        private string HotKeyRecEndpointID;
        private MeltazoProfile MalProfileMgr;
        /// <summary>
        /// Pending combo-box selection per row, where -1 means that row's profile choice was not
        /// changed; it stays null until UpdateHotKey allocates it, so selection events before then
        /// throw inside their try block and are ignored.
        /// </summary>
        private int[] comboIndex = null;

        /// <summary>
        /// Binds the list view to the collection once, so later Clear and Add calls on it show in
        /// the view without rebinding.
        /// </summary>
        public HotKeyDialog(MeltazoProfile AProfileMgr)
        {
            InitializeComponent();

            MalProfileMgr = AProfileMgr;

            HotKeyObjectList = new ObservableCollection<HotKeyObject>();
            lvHotKeyList.DataContext = HotKeyObjectList;

            // The note text is a resource format string, with the run-at-startup menu caption
            // passed as its format argument.
            tboxHotKeyNote2.Text = String.Format(MeltazoUtil.GetResourceString("resStrHotKeyNote2"), MeltazoUtil.GetMenuTextRunAtStartup());
        }

        public bool UpdateHotKey(string AEndpointID, string ARecEndpointID)
        {
            HotKeyEndpointID = AEndpointID;
            HotKeyRecEndpointID = ARecEndpointID;

            RefreshHotKeyList(AEndpointID);

            // Sized after the refresh so it matches the six rows; every entry starts at -1, so
            // CheckHotKeyList skips rows whose combo box was never touched.
            comboIndex = new int[HotKeyObjectList.Count];
            for (int i = 0; i < comboIndex.Length; i++)
            {
                comboIndex[i] = -1;
            }

            // ShowDialog returns true only when btnHotKeySave_Click sets DialogResult after a
            // successful save; Cancel closes without setting it, which gives false.
            if (ShowDialog() == true)
            {
                // Update complete
                return true;
            }
            else
            {
                // Update cancelled
                return false;
            }
        }

        /// <summary>
        /// Linear search for the first entry with the given task; returns its position in AList, or
        /// -1 when there is none, which RefreshHotKeyList uses to choose between the stored entry
        /// and a default.
        /// </summary>
        private int GetHotKeyListIndex(HotKeyTask ATaskID, List<HotKeyInfo> AList)
        {
            for (int i = 0; i < AList.Count; i++)
            {
                if (AList[i].TaskID == ATaskID)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Rebuilds the rows in the order ScoutModeOn, SBX, VoiceFx, Profile1, Profile2, Profile3,
        /// one row per task, and passes HotKeyObjectList.Count as each index so the rows are
        /// numbered 0 to 5. Each stored entry is copied field by field into a new HotKeyInfo before
        /// it is wrapped.
        /// </summary>
        public void RefreshHotKeyList(string AEndpointID)
        {
            HotKeyObjectList.Clear();

            List<HotKeyInfo> HotKeyList = new List<HotKeyInfo>();
            int[] profile_list = null;
            // Fills HotKeyList and profile_list for the endpoint; profile_list is read at the same
            // position as the matching HotKeyList entry, so the two are used as parallel lists.
            HotKeyMgr.GetHotKeyList(AEndpointID, HotKeyList, ref profile_list);

            bool HasScoutMode = false;
            bool HasSBXEffects = false;
            bool HasVoiceFX = false;
            bool HasProfile1 = false;
            bool HasProfile2 = false;
            bool HasProfile3 = false;

            // A task with no stored entry gets an enabled placeholder with no keys, S_FALSE as its
            // registration state and the main endpoint ID, so the row still appears and is drawn
            // in the normal colour.
            int idx = GetHotKeyListIndex(HotKeyTask.ScoutModeOn, HotKeyList);
            if (idx >= 0)
            {
                HasScoutMode = true;
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo() { TaskID = HotKeyList[idx].TaskID, IsEnabled = HotKeyList[idx].IsEnabled, ModifierKey = HotKeyList[idx].ModifierKey, VirtualKey = HotKeyList[idx].VirtualKey, IsRegistered = HotKeyList[idx].IsRegistered, EndpointID = HotKeyList[idx].EndpointID }));
            }
            else
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo() { TaskID = HotKeyTask.ScoutModeOn, IsEnabled = true, IsRegistered = MeltazoLegacy.S_FALSE, EndpointID = HotKeyEndpointID }));

            idx = GetHotKeyListIndex(HotKeyTask.SBX, HotKeyList);
            if (idx >= 0)
            {
                HasSBXEffects = true;
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo() { TaskID = HotKeyList[idx].TaskID, IsEnabled = HotKeyList[idx].IsEnabled, ModifierKey = HotKeyList[idx].ModifierKey, VirtualKey = HotKeyList[idx].VirtualKey, IsRegistered = HotKeyList[idx].IsRegistered, EndpointID = HotKeyList[idx].EndpointID }));
            }
            else
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo() { TaskID = HotKeyTask.SBX, IsEnabled = true, IsRegistered = MeltazoLegacy.S_FALSE, EndpointID = HotKeyEndpointID }));

            idx = GetHotKeyListIndex(HotKeyTask.VoiceFx, HotKeyList);
            if (idx >= 0)
            {
                HasVoiceFX = true;
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo() { TaskID = HotKeyList[idx].TaskID, IsEnabled = HotKeyList[idx].IsEnabled, ModifierKey = HotKeyList[idx].ModifierKey, VirtualKey = HotKeyList[idx].VirtualKey, IsRegistered = HotKeyList[idx].IsRegistered, EndpointID = HotKeyList[idx].EndpointID }));
            }
            else
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo() { TaskID = HotKeyTask.VoiceFx, IsEnabled = true, IsRegistered = MeltazoLegacy.S_FALSE, EndpointID = HotKeyEndpointID }));

            // Profile rows also copy the stored profile index; their placeholders leave
            // SelectedProfileIndex at HotKeyInfo's default.
            idx = GetHotKeyListIndex(HotKeyTask.Profile1, HotKeyList);
            if (idx >= 0)
            {
                HasProfile1 = true;
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo()
                             {
                                 TaskID = HotKeyList[idx].TaskID,
                                 IsEnabled = HotKeyList[idx].IsEnabled,
                                 ModifierKey = HotKeyList[idx].ModifierKey,
                                 VirtualKey = HotKeyList[idx].VirtualKey,
                                 IsRegistered = HotKeyList[idx].IsRegistered,
                                 EndpointID = HotKeyList[idx].EndpointID,
                                 SelectedProfileIndex = profile_list[idx]
                             }));
            }
            else
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo() { TaskID = HotKeyTask.Profile1, IsEnabled = true, IsRegistered = MeltazoLegacy.S_FALSE, EndpointID = HotKeyEndpointID }));

            idx = GetHotKeyListIndex(HotKeyTask.Profile2, HotKeyList);
            if (idx >= 0)
            {
                HasProfile2 = true;
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo()
                             {
                                 TaskID = HotKeyList[idx].TaskID,
                                 IsEnabled = HotKeyList[idx].IsEnabled,
                                 ModifierKey = HotKeyList[idx].ModifierKey,
                                 VirtualKey = HotKeyList[idx].VirtualKey,
                                 IsRegistered = HotKeyList[idx].IsRegistered,
                                 EndpointID = HotKeyList[idx].EndpointID,
                                 SelectedProfileIndex = profile_list[idx]
                             }));
            }
            else
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo() { TaskID = HotKeyTask.Profile2, IsEnabled = true, IsRegistered = MeltazoLegacy.S_FALSE, EndpointID = HotKeyEndpointID }));

            idx = GetHotKeyListIndex(HotKeyTask.Profile3, HotKeyList);
            if (idx >= 0)
            {
                HasProfile3 = true;
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo()
                             {
                                 TaskID = HotKeyList[idx].TaskID,
                                 IsEnabled = HotKeyList[idx].IsEnabled,
                                 ModifierKey = HotKeyList[idx].ModifierKey,
                                 VirtualKey = HotKeyList[idx].VirtualKey,
                                 IsRegistered = HotKeyList[idx].IsRegistered,
                                 EndpointID = HotKeyList[idx].EndpointID,
                                 SelectedProfileIndex = profile_list[idx]
                             }));
            }
            else
                HotKeyObjectList.Add(new HotKeyObject(HotKeyObjectList.Count,
                             new HotKeyInfo() { TaskID = HotKeyTask.Profile3, IsEnabled = true, IsRegistered = MeltazoLegacy.S_FALSE, EndpointID = HotKeyEndpointID }));

            // The master checkbox is ticked only when at least one task has a stored entry and
            // every row is enabled. Placeholders count as enabled, so with only ScoutModeOn stored
            // and IsEnabled true the box is ticked; if that entry has IsEnabled false, or nothing
            // is stored, it is cleared.
            bool IsHotKeyEnabled = (HasScoutMode || HasSBXEffects || HasVoiceFX || HasProfile1 || HasProfile2 || HasProfile3);
            if (IsHotKeyEnabled)
            {
                for (int i = 0; i < HotKeyObjectList.Count; i++)
                {
                    if (!HotKeyObjectList[i].HotKeyEnabled)
                    {
                        IsHotKeyEnabled = false;
                        break;
                    }
                }
            }
            ckboxHotKeyEnable.IsChecked = IsHotKeyEnabled;
        }

        /// <summary>
        /// Applies the dialog's edits; returns true when the resulting key set was accepted or
        /// cleared, and false when setting failed or any key did not register.
        /// </summary>
        private bool CheckHotKeyList()
        {
            // Profile choices are written first and apart from the key handling below, so they
            // stay in the registry even when the key step later returns false.
            for (int i = 0; i < comboIndex.Length; i++)
            {
                if (comboIndex[i] == -1)
                    continue;

                HotKeyObjectList[i].SelectedProfileIndex = comboIndex[i];
                List<MeltazoProfileInfo> tempList = MalProfileMgr.GetProfileList();
                // The combo index is used directly as a position in MalProfileMgr's profile list,
                // so the combo's items must follow that list's order.
                string displayName = tempList[HotKeyObjectList[i].SelectedProfileIndex].DisplayName;
                string hotKeyTask = HotKeyObjectList[i].HotKeyTaskID.ToString();
                // Stores the profile's display name under the task's enum name through
                // MeltazoUtil.SetCurrentUserRegistryKey.
                MeltazoUtil.SetCurrentUserRegistryKey("",hotKeyTask,displayName);
            }
            List<HotKeyInfo> HotKeyList = new List<HotKeyInfo>();
            // Only rows with both a modifier and a key are submitted; blank or half-entered rows
            // are left out of what HotKeyMgr receives.
            for (int i = 0; i < HotKeyObjectList.Count; i++)
            {
                if ((HotKeyObjectList[i].HotKeyModifierKey != 0) && (HotKeyObjectList[i].HotKeyVirtualKey != 0))
                {
                    String endpointId = HotKeyEndpointID;
                    // The VoiceFX row is recognised by its displayed task name matching the
                    // resource string, and is sent with the second endpoint ID instead of the main
                    // one.
                    if (HotKeyObjectList[i].HotKeyTaskName == MeltazoUtil.GetResourceString("resStrProfileVoiceFX"))
                    {
                        endpointId = HotKeyRecEndpointID;
                    }

                    // Every submitted entry takes its enabled flag from the master checkbox, so
                    // the checkbox turns all keys on or off together.
                    HotKeyList.Add(new HotKeyInfo()
                    {
                        EndpointID = endpointId,
                        IsEnabled = (ckboxHotKeyEnable.IsChecked == true),
                        ModifierKey = HotKeyObjectList[i].HotKeyModifierKey,
                        VirtualKey = HotKeyObjectList[i].HotKeyVirtualKey,
                        TaskID = HotKeyObjectList[i].HotKeyTaskID,
                    });
                }
            }

            // With no complete key, both endpoints are unbound; the single | evaluates both calls,
            // so the result is true if either one reports success.
            if (HotKeyList.Count > 0)
            {
                // A false return from SetHotKeyList ends the save with false and shows no message.
                if (HotKeyMgr.SetHotKeyList(HotKeyEndpointID, HotKeyList))
                {
                    int failed_count = 0;
                    string failed_key = "";
                    for (int i = 0; i < HotKeyList.Count; i++)
                    {
                        // IsRegistered is read from the submitted entries after SetHotKeyList; any
                        // value other than S_OK or S_FALSE counts as a failed key.
                        if (HotKeyList[i].IsRegistered != MalConst.S_OK && HotKeyList[i].IsRegistered != MalConst.S_FALSE)
                        {
                            failed_count++;
                            failed_key += HotKeyList[i].KeySequence + ", ";
                        }
                    }

                    if (failed_count > 0)
                    {
                        // failed_key ends in ", " after the loop, and Remove(Length - 2) drops it,
                        // e.g. "K1, K2, " becomes "K1, K2"; one failure and several failures use
                        // different resource messages.
                        if (failed_count == 1)
                        {
                            failed_key = failed_key.Remove(failed_key.Length - 2);
                            MessageBox.Show(
                                String.Format(MeltazoUtil.GetResourceString("resStrErrHotKeyFailed"), failed_key),
                                App.AppTitle);
                        }
                        else
                        {
                            failed_key = failed_key.Remove(failed_key.Length - 2);
                            MessageBox.Show(
                                String.Format(MeltazoUtil.GetResourceString("resStrErrMoreHotKeyFailed"), failed_key),
                                App.AppTitle);
                        }

                        // Returning false makes btnHotKeySave_Click reload the rows from
                        // HotKeyMgr, so the failed edits vanish while the dialog stays open.
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                    return false;
            }
            else
            {
                // With no complete key left, saving means clearing both endpoints.
                return (HotKeyMgr.UnbindAllHotKey(HotKeyEndpointID) | HotKeyMgr.UnbindAllHotKey(HotKeyRecEndpointID));
            }
        }

        #region Button and Mouse Click
        private void gridDragMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single press starts DragMove; double clicks on the drag area are ignored.
            if (e.ClickCount <= 1)
                DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnHotKeySave_Click(object sender, RoutedEventArgs e)
        {
            // On failure the dialog stays open and the rows are reloaded from the stored state,
            // discarding unsaved edits.
            if (CheckHotKeyList())
                this.DialogResult = true;
            else
                RefreshHotKeyList(HotKeyEndpointID);
        }

        private void btnHotKeyCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves DialogResult unset, so nothing from this session's key edits is saved.
            this.Close();
        }

        /// <summary>
        /// Turns each key press in a row's text box into that row's modifier and key values, and
        /// marks the event handled so the text box never receives typed characters.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox))
                return;

            // An unmodified Tab is let through so focus can still move between controls.
            if (Keyboard.Modifiers == ModifierKeys.None && e.Key == Key.Tab)
                return;

            e.Handled = true;

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key k = (e.Key == Key.System ? e.SystemKey : e.Key);
            // The mask is built from Ctrl, Shift and Alt only; Windows keys add nothing, e.g.
            // Ctrl+Shift gives MOD_CONTROL | MOD_SHIFT.
            uint modKey = 0;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                modKey |= HotKeyConst.MOD_CONTROL;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                modKey |= HotKeyConst.MOD_SHIFT;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
            {
                modKey |= HotKeyConst.MOD_ALT;
            }

            try
            {
                // Tag holds the row position; a Tag that is not a boxed int throws on the cast,
                // and the catch then ignores the press.
                int index = (int)(sender as System.Windows.Controls.TextBox).Tag;
                if ((index >= 0) && (index < HotKeyObjectList.Count))
                {
                    HotKeyObjectList[index].HotKeyModifierKey = modKey;
                    // A modifier key on its own sets the key to 0, so holding Ctrl shows only the
                    // modifier until a real key follows; other keys are stored as their WPF Key
                    // value cast to uint.
                    if ((k != Key.LeftShift) && (k != Key.RightShift) &&
                        (k != Key.LeftCtrl) && (k != Key.RightCtrl) &&
                        (k != Key.LeftAlt) && (k != Key.RightAlt) &&
                        (k != Key.LWin) && (k != Key.RWin))
                    {
                        HotKeyObjectList[index].HotKeyVirtualKey = (uint)k;
                    }
                    else
                        HotKeyObjectList[index].HotKeyVirtualKey = 0;
                }
            }
            catch { }
        }

        /// <summary>
        /// On key release the row is normalised, so a combination missing either part is cleared.
        /// </summary>
        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox))
                return;

            e.Handled = true;

            try
            {
                int index = (int)(sender as System.Windows.Controls.TextBox).Tag;
                UpdateHotKeyObject(index);
            }
            catch { }
        }

        /// <summary>
        /// Normalises again on focus loss, so a row left half-entered when focus moves away is
        /// cleared as well.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox))
                return;

            try
            {
                int index = (int)(sender as System.Windows.Controls.TextBox).Tag;
                UpdateHotKeyObject(index);
            }
            catch { }
        }

        /// <summary>
        /// Keeps each row either complete or empty. Pressing A alone gives modifier 0 and key A, so
        /// the key is cleared; releasing Ctrl alone gives MOD_CONTROL and key 0, so the modifier is
        /// cleared.
        /// </summary>
        private void UpdateHotKeyObject(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < HotKeyObjectList.Count))
            {
                if (HotKeyObjectList[AIndex].HotKeyModifierKey == 0)
                    HotKeyObjectList[AIndex].HotKeyVirtualKey = 0;

                if (HotKeyObjectList[AIndex].HotKeyVirtualKey == 0)
                    HotKeyObjectList[AIndex].HotKeyModifierKey = 0;
            }
        }

        /// <summary>
        /// Unbinding reaches HotKeyMgr at once, whether or not the user later saves or cancels; the
        /// rows are then reloaded to show the cleared state.
        /// </summary>
        private void btnHotKeyUnbindAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.OK == MessageBox.Show(MeltazoUtil.GetResourceString("resStrConfirmClearHotKeys"), App.AppTitle, MessageBoxButton.OKCancel))
            {
                HotKeyMgr.UnbindAllHotKey(HotKeyEndpointID);
                HotKeyMgr.UnbindAllHotKey(HotKeyRecEndpointID);    // clear hotkeys for voice fx also
                RefreshHotKeyList(HotKeyEndpointID);
            }
        }

        #endregion

        /// <summary>
        /// ComboBox event: profile combobox selection changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboxProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only records the selection by row position from Tag; CheckHotKeyList applies it
                // on save, so cancelling leaves the stored profile unchanged.
                int index = (int)(sender as System.Windows.Controls.ComboBox).Tag;
                if (index >= 0 && index < HotKeyObjectList.Count)
                {
                    int selectIndex = (sender as System.Windows.Controls.ComboBox).SelectedIndex;
                    comboIndex[index] = selectIndex;
                }
            }
            catch
            { }
        }
        
    }
}
