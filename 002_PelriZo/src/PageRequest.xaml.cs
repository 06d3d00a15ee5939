/*
 * Runs the wizard page where the user enters a four-part activation key and the activation request
 * is sent. Pasting a full key into the first box splits it across all four boxes, and the key-down
 * and text-input filters keep spaces and other disallowed characters out. VerifyActivationKey
 * checks the four boxes, joins them with dashes and stores the key through MainWindow.SetActKey.
 * ActivateKey reads that key back through MainWindow.GetActKey, so it relies on
 * VerifyActivationKey having run first. It then posts the key with the e-mail address and machine
 * identifiers and writes each returned license to disk as a binary file.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using ObtaRo;
using System.Diagnostics;

namespace PelriZo
{
    /// <summary>
    /// Interaction logic for PageRequest.xaml
    /// </summary>
    public partial class PageRequest : WizardPage
    {
        /// <summary>
        /// The base constructor records RequestPage as the page type and hooks Loaded so the page
        /// enters its "In" visual state.
        /// </summary>
        public PageRequest() : base(WizardPageID.RequestPage)
        {
            InitializeComponent();
            
            InitUI();
        }
        
        void InitUI()
        {
            hyperlinkGetActKey.NavigateUri = new Uri(ProdInfo.GetProdLink());
            
            // Registered on the first box only, so a whole key pasted there can be spread across
            // all four boxes.
            DataObject.AddPastingHandler(tbKey1, OnPasteKey);
        }

        public void Page_Loaded(object sender, RoutedEventArgs e)
        {
            tbKey1.Focus();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link in the system's default handler; setting Handled stops the Hyperlink
            // from also navigating on its own.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
 

        private void OnPasteKey(object sender, DataObjectPastingEventArgs e)
        {
            // Non-text pastes return early and are left to the default paste behaviour.
            bool isText = e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true);
            if (!isText)
                return;

            var text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            PopulateKeyTextboxes(text);
        }

        void PopulateKeyTextboxes(string strKey)
        {
            string str = strKey.Trim();

            // Input shorter than 20 characters after trimming leaves all boxes unchanged.
            if (str.Length < 20)
                return;

            if (str.Contains('-'))
            {
                string[] split = str.Split(new Char[] { '-' });

                // Only exactly four dash-separated groups are used, and group lengths are not
                // checked here; "ABCDE-FGHIJ-KLMNO-PQRST" gives the four boxes "ABCDE", "FGHIJ",
                // "KLMNO" and "PQRST".
                if (4 == split.Length)
                {
                    tbKey1.Text = split[0].Trim();
                    tbKey2.Text = split[1].Trim();
                    tbKey3.Text = split[2].Trim();
                    tbKey4.Text = split[3].Trim();

                    return;
                }
            }
            else
            {
                // Without dashes, the first 20 characters are cut into four 5-character groups and
                // anything after them is dropped; "ABCDEFGHIJKLMNOPQRST" fills the boxes with
                // "ABCDE", "FGHIJ", "KLMNO" and "PQRST".
                tbKey1.Text = str.Substring(0, 5);
                tbKey2.Text = str.Substring(5, 5);
                tbKey3.Text = str.Substring(10, 5);
                tbKey4.Text = str.Substring(15, 5);

                return;
            }
        }

        protected void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Space is blocked here because WPF text boxes do not raise PreviewTextInput for
                // it, so the pattern filter below would never see it.
                if (e.Key == Key.Space)
                {
                    // Not allowable, so mark the event handled
                    e.Handled = true;
                }

                base.OnPreviewKeyDown(e);
            }
            catch
            {
            }
        }

        protected void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                TextBox txtBox = sender as TextBox;

                // Only tbEmail also accepts '@' and '.', and every other box takes ASCII letters
                // and digits, so a typed '-' is rejected. The patterns are unanchored, so a
                // multi-character text passes if any one character matches. If the sender is not a
                // TextBox, the exception is swallowed and the input goes through unfiltered.
                if (txtBox.Name == "tbEmail")
                    e.Handled = !IsCharAllowed(@"[@.0-9a-zA-Z]", e.Text);
                else
                    e.Handled = !IsCharAllowed(@"[0-9a-zA-Z]", e.Text);
            }
            catch
            {
            }
        }

        private static bool IsCharAllowed(string allowedCharacters, string text)
        {
            try
            {
                // A new Regex is built on every call, and an invalid pattern falls through to
                // false.
                Regex regex = new Regex(allowedCharacters);
                return regex.IsMatch(text);
            }
            catch
            {
            }
            return false;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            
        }

        public bool VerifyActivationKey()
        {
            // Each box needs at least 5 characters, counted before trimming and with no upper
            // limit checked here; on failure nothing is stored.
            if (
                (tbKey1.Text.Length < 5) 
                || (tbKey2.Text.Length < 5) 
                || (tbKey3.Text.Length < 5) 
                || (tbKey4.Text.Length < 5)
                )
                return false;

            // Boxes "ABCDE", "FGHIJ", "KLMNO" and "PQRST" become "ABCDE-FGHIJ-KLMNO-PQRST".
            string str = tbKey1.Text.Trim() + "-" + tbKey2.Text.Trim() + "-" + tbKey3.Text.Trim() + "-" + tbKey4.Text.Trim();

            MainWindow.SetActKey(str);
            
            return true;
        }

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                TextBox txtBox = e.Source as TextBox;
                // Selecting all the text on focus makes typing replace the whole group; the
                // null-conditional skips sources that are not text boxes.
                txtBox?.SelectAll();
            }
            catch
            {
            }
        }

        private void OnGotMouseCapture(object sender, MouseEventArgs e)
        {
            try
            {
                TextBox txtBox = e.Source as TextBox;
                txtBox?.SelectAll();
            }
            catch
            {
            }
        }

        public ActivationResult ActivateKey()
        {
            // The environment variable replaces the default endpoint whenever it is set; an empty
            // value is still used, because ?? only falls back on null.
            String strUrl = Environment.GetEnvironmentVariable("PELRIZO_ACTIVATION_URL") ?? "https://secure.store.contoso.example/swact/act";
            // The struct is declared without new, so C# requires every field to be assigned before
            // it is passed on; a field added to the struct needs an assignment here.
            CTHttp.PelriZoData actData;
            actData.strEmailAddress = MainWindow.GetEmailAdd();
            actData.strActivationKey = MainWindow.GetActKey();
            actData.strProductID = ProdInfo.GetProdIDStr();
            // IHLicenses must hold at least one entry. Slots two to five get empty strings when
            // the array is shorter, and entries past the fifth are never sent. With ProdInfo's
            // one-element array, only slot one is filled.
            actData.strLicenceID1 = ProdInfo.IHLicenses[0];
            actData.strLicenceID2 = (ProdInfo.IHLicenses.Length > 1) ? ProdInfo.IHLicenses[1] : "";
            actData.strLicenceID3 = (ProdInfo.IHLicenses.Length > 2) ? ProdInfo.IHLicenses[2] : "";
            actData.strLicenceID4 = (ProdInfo.IHLicenses.Length > 3) ? ProdInfo.IHLicenses[3] : "";
            actData.strLicenceID5 = (ProdInfo.IHLicenses.Length > 4) ? ProdInfo.IHLicenses[4] : "";
            actData.strProtectionID1 = MainWindow.GetMACAddress();
            actData.strProtectionID2 = MainWindow.GetVSN();

            // All five keys are preset to empty so the struct is definitely assigned before being
            // passed by ref; any key the server leaves unset stays empty and is skipped below.
            CTHttp.PelriZoResponse response;
            response.strLicenceKey1 = "";
            response.strLicenceKey2 = "";
            response.strLicenceKey3 = "";
            response.strLicenceKey4 = "";
            response.strLicenceKey5 = "";
            CTHttp http = new CTHttp();
            string strRawResponse, strErrExceptionMsg;

            // The returned integer is cast without a range check, so a value with no enum member
            // still yields an ActivationResult; the raw response and exception message are not
            // read afterwards.
            ActivationResult Result = (ActivationResult)http.PostForm(strUrl, actData, ref response, out strRawResponse, out strErrExceptionMsg);

            if (ActivationResult.Success == Result)
            {
                // A slot is written only when both its ID was sent and a key came back; the
                // WriteLicToFile return code is not checked, so Result stays Success even if a
                // write fails.
                if ((!string.IsNullOrEmpty(actData.strLicenceID1)) && (!string.IsNullOrEmpty(response.strLicenceKey1)))
                {
                    WriteLicToFile(actData.strLicenceID1, response.strLicenceKey1);
                }
                if ((!string.IsNullOrEmpty(actData.strLicenceID2)) && (!string.IsNullOrEmpty(response.strLicenceKey2)))
                {
                    WriteLicToFile(actData.strLicenceID2, response.strLicenceKey2);
                }
                if ((!string.IsNullOrEmpty(actData.strLicenceID3)) && (!string.IsNullOrEmpty(response.strLicenceKey3)))
                {
                    WriteLicToFile(actData.strLicenceID3, response.strLicenceKey3);
                }
                if ((!string.IsNullOrEmpty(actData.strLicenceID4)) && (!string.IsNullOrEmpty(response.strLicenceKey4)))
                {
                    WriteLicToFile(actData.strLicenceID4, response.strLicenceKey4);
                }
                if ((!string.IsNullOrEmpty(actData.strLicenceID5)) && (!string.IsNullOrEmpty(response.strLicenceKey5)))
                {
                    WriteLicToFile(actData.strLicenceID5, response.strLicenceKey5);
                }

            }

            return Result;
        }

        /// <summary>
        /// Decodes the hex key two characters per byte, so "0AFF" becomes bytes 0x0A and 0xFF. It
        /// returns 0 on success and 1 when creating the folder or writing the file throws. The
        /// conversion sits outside the try, so its exceptions reach the caller.
        /// </summary>
        public int WriteLicToFile(string strLicName, string strLic)
        {
            int strSize = strLic.Length;

            byte[] FileByteArray = new byte[(strSize / 2)];
            
            for (int i = 0; i < strSize; i += 2)
            {
                FileByteArray[(i / 2)] = System.Convert.ToByte(strLic.Substring(i, 2), 16);
            }

            try
            {
                string strLicFolder = @Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + License.strLicFolder;
                if (!Directory.Exists(strLicFolder))
                {
                    Directory.CreateDirectory(strLicFolder);
                }
                string strFullPath = strLicFolder + strLicName + "." + License.strLicFileExt;
                // WriteAllBytes creates the file or overwrites an existing license with the same
                // ID.
                System.IO.File.WriteAllBytes(strFullPath, FileByteArray);
            }
            catch (Exception)
            {
                return 1;
            }

            return 0;
        }
    }
}
