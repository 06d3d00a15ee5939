/*
 * Prompts for a preset name in a modal window. ShowAsSaveDialog sets the length limit and
 * forbidden characters, shows the dialog, and returns the trimmed name through ANewName only when
 * OK closes it. While the user types, OK stays disabled for a blank name and a warning appears
 * once the limit is exceeded; OK then checks forbidden characters before length.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SavePresetDialog.xaml
    /// </summary>
    public partial class SavePresetDialog : Window
    {
        /// <summary>
        /// 0 means no length limit, since both length checks test MaxCharLength &gt; 0.
        /// </summary>
        private int MaxCharLength = 0;
        /// <summary>
        /// null turns the character check off.
        /// </summary>
        private char[] InvalidChars = null;

        public SavePresetDialog()
        {
            InitializeComponent();

            txtPresetNameWarning.Visibility = System.Windows.Visibility.Collapsed;
            // OK starts disabled when the initial text is blank.
            btnSaveOK.IsEnabled = (tboxSaveName.Text.Trim() != "");
            tboxSaveName.Focus();
        }

        public bool ShowAsSaveDialog(int AMaxLength, char[] AInvalidChars, ref String ANewName)
        {
            MaxCharLength = AMaxLength;
            InvalidChars = AInvalidChars;
            txtPresetNameWarning.Text = String.Format(MeltazoUtil.GetResourceString("resStrPresetNameWarning"), MaxCharLength);

            if (ShowDialog() == true)
            {
                // ANewName is left unchanged when the dialog is cancelled.
                ANewName = GetSaveName();
                return true;
            }
            else
                return false;
        }

        private string GetSaveName()
        {
            return tboxSaveName.Text.Trim();
        }

        private void btnSaveOK_Click(object sender, RoutedEventArgs e)
        {
            string SaveName = GetSaveName();
            // Characters are checked before length, so a name failing both shows only the
            // character message. With limit 10, "  abcdefghijk " trims to 11 characters and is
            // rejected.
            if (InvalidChars != null && SaveName.IndexOfAny(InvalidChars) >= 0)
            {
                MessageBox.Show(String.Format(MeltazoUtil.GetResourceString("resStrPresetNameInvalidWarning"), ConvertCharArrayToStr(InvalidChars)), App.AppTitle);
                tboxSaveName.Focus();
            }
            else if ((MaxCharLength > 0) && (SaveName.Length > MaxCharLength))
            {
                MessageBox.Show(String.Format(MeltazoUtil.GetResourceString("resStrPresetNameWarning"), MaxCharLength), App.AppTitle);
                tboxSaveName.Focus();
                // Puts the caret at the end of the text.
                tboxSaveName.Select(tboxSaveName.Text.Length, 0);
            }
            else
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Joins the characters with spaces for the message, e.g. {'a','b','c'} becomes "a b c";
        /// Trim drops the final space.
        /// </summary>
        private string ConvertCharArrayToStr(char[] ACharArray)
        {
            string result = "";
            foreach (char c in ACharArray)
            {
                result += c + " ";
            }
            return result.Trim();
        }

        private void btnSaveCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void tboxSaveName_TextChanged(object sender, TextChangedEventArgs e)
        {
            string SaveName = GetSaveName();

            // Whitespace-only text counts as empty because the name is trimmed.
            btnSaveOK.IsEnabled = (SaveName != "");
            if ((MaxCharLength > 0) && (SaveName.Length > MaxCharLength))
                txtPresetNameWarning.Visibility = System.Windows.Visibility.Visible;
            else
                txtPresetNameWarning.Visibility = System.Windows.Visibility.Collapsed;
        }

        #region Mouse Click
        private void gridDragMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount <= 1)
                DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        #endregion

    }
}
