/*
 * Runs a two-step activation wizard: a request page collects and verifies a key, and a result page
 * reports the outcome, each swapped into GridPageContent by ShowPage. currPageID decides which
 * branch the Back, Next and closing handlers take. Static fields shared with the pages carry the
 * key, email, MAC address and system-volume serial, and ActRes carries the last result to
 * PageResult. The page instances exist only after Window_Loaded, so the button handlers depend on
 * it having run.
 */
namespace PelriZo
{
  using System;
  using System.ComponentModel;
  using System.Security.Permissions;
  using System.Runtime.InteropServices;
  using System.Runtime.CompilerServices;
  using System.Text;
  using System.Windows;
  using System.Windows.Media.Animation;
  using System.Windows.Controls;
  using System.Windows.Media.Effects;
  using System.Windows.Threading;
  using System.Resources;


  /// <summary>
  ///   Main window of the activation manager
  /// </summary>
  public partial class MainWindow : System.Windows.Window
  {
    private PageRequest pageReq;
    private PageResult pageRes;
    /// <summary>
    /// Set by Click_BtnNext after ActivateKey; PageResult reads it, and ShowPage uses it to decide
    /// whether Back is offered.
    /// </summary>
    public static ActivationResult ActRes = ActivationResult.Success;
    /// <summary>
    /// Static, with accessors below, so pages can read and set these values without a window
    /// reference.
    /// </summary>
    private static string strActKey;
    private static string strEmailAdd;
    private static string strMACAddress;
    private static string strVSN;

    /// <summary>
    /// Returns the Win32 BOOL; non-zero means the call succeeded.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
    private static extern long GetVolumeInformation(
        string PathName,
        StringBuilder VolumeNameBuffer,
        UInt32 VolumeNameSize,
        ref UInt32 VolumeSerialNumber,
        ref UInt32 MaximumComponentLength,
        ref UInt32 FileSystemFlags,
        StringBuilder FileSystemNameBuffer,
        UInt32 FileSystemNameSize);



    /// <summary>
    /// Tracks the page on screen and must change together with each ShowPage call.
    /// </summary>
    private WizardPageID currPageID = WizardPageID.RequestPage;




    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    public MainWindow()
    {
      this.InitializeComponent();
      lProductTitle.Content = ProdInfo.GetProdName();
      // Computed once here; GetMACAddress and GetVSN return these cached values.
      strMACAddress = RetrieveMACAddress();
      strVSN = RetrieveVSN();
    }

    #endregion constructors

    public void Window_Loaded(System.Object sender, System.Windows.RoutedEventArgs e)
    {
      pageReq = new PageRequest();
      // Adds the request page directly rather than through ShowPage, so the next lines set the
      // button states themselves.
      GridPageContent.Children.Add(pageReq);
      pageRes = new PageResult();
      BtnBack.Visibility = System.Windows.Visibility.Hidden;
      BtnNext.Content = (string)Application.Current.FindResource("resStrActivate");
    }

    private void Window_Closing(System.Object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The prompt is skipped on the result page, so Finish closes at once; answering No cancels
      // the close.
      if (currPageID != WizardPageID.ResultPage && MessageBox.Show(
        (string)Application.Current.FindResource("resStrCloseConfirmation"),
        (string)Application.Current.FindResource("resStrAppTitleActivationMgr"),
        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
      {
        e.Cancel = true;
      }
    }

    private static string RetrieveMACAddress()
    {
      //Retrieve MAC Address
      String MACAddress = String.Empty;
      // Starting below any real speed lets the first usable interface win; later ones replace it
      // only with a strictly higher Speed, so on a tie the earlier one is kept.
      Int64 maxSpeed = -1;

      foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
      {
        string tempMac = nic.GetPhysicalAddress().ToString();

        // Empty addresses and those shorter than 12 hex digits are skipped.
        if (nic.Speed > maxSpeed &&
            !String.IsNullOrEmpty(tempMac) &&
            tempMac.Length >= 12)
        {
          maxSpeed = nic.Speed;
          MACAddress = tempMac;
        }
      }

      if (!String.IsNullOrEmpty(MACAddress))
      {
        // Inserts at 2, 5, 8, 11 and 14, counting the hyphens already added: "001A2B3C4D5E"
        // becomes "00-1A-2B-3C-4D-5E". Longer addresses still get only these five hyphens.
        for (int i = 2; i < 15; i += 3)
        {
          MACAddress = MACAddress.Insert(i, "-");
        }
      }

      return MACAddress;
    }

    private static string RetrieveVSN()
    {
      string systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
      // Root of the drive holding the system folder, e.g. "C:\" from "C:\Windows\system32".
      string sysDirVol = systemDir.Substring(0, 1) + ":\\";

      UInt32 serNum = 0;
      UInt32 maxCompLen = 0;
      StringBuilder VolLabel = new StringBuilder(256);
      UInt32 VolFlags = 0;
      StringBuilder FSName = new StringBuilder(256);
      if (GetVolumeInformation(sysDirVol, VolLabel, (UInt32)VolLabel.Capacity,
            ref serNum, ref maxCompLen, ref VolFlags, FSName, (UInt32)FSName.Capacity) != 0)
      { 
        // Uppercase hex with no padding, e.g. 0x0012ABCD gives "12ABCD".
        return String.Format("{0:X}", serNum);
      }

      // An empty string signals that the volume query failed.
      return "";
    }

    public static string GetEmailAdd()
    {
      return strEmailAdd;
    }

    public static void SetEmailAdd(string email)
    {
      strEmailAdd = email;
    }

    public static string GetActKey()
    {
      return strActKey;
    }

    public static void SetActKey(string key)
    {
      strActKey = key;
    }

    public static string GetMACAddress()
    {
      return strMACAddress;
    }

    public static string GetVSN()
    {
      return strVSN;
    }

    private void Click_BtnBack(System.Object sender, System.Windows.RoutedEventArgs e)
    {
      if (currPageID == WizardPageID.RequestPage)
        return;

      switch (currPageID)
      {
        case WizardPageID.ActivationPage:
          currPageID = WizardPageID.RequestPage;
          ShowPage(WizardPageID.RequestPage);
          break;
        case WizardPageID.ResultPage:  // moving from the ResultPage to the RequestPage
          // The RequestPage branch of ShowPage leaves BtnBack alone, so it stays collapsed;
          // ShowPage then replaces this Next caption with the activate text.
          BtnBack.Visibility = System.Windows.Visibility.Collapsed;
          BtnNext.Content = (string)Application.Current.FindResource("resStrFinish");

          currPageID = WizardPageID.RequestPage;
          ShowPage(WizardPageID.RequestPage);
          break;
      }
    }

    private void Click_BtnNext(System.Object sender, System.Windows.RoutedEventArgs e)
    {
      switch (currPageID)
      {
        case WizardPageID.RequestPage:
          // An invalid key keeps the wizard on the request page after the warning.
          if (pageReq.VerifyActivationKey() == false)
          {
            MessageBox.Show(
              (string)Application.Current.FindResource("resStrInvalidKey"),
              (string)Application.Current.FindResource("resStrAppTitleActivationMgr"),
              MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
          }

          // Runs before the page switch so ActRes is already set when ShowPage and PageResult read
          // it.
          ActRes = pageReq.ActivateKey();
          currPageID = WizardPageID.ResultPage;
          ShowPage(WizardPageID.ResultPage);
          break;
        case WizardPageID.ActivationPage:
          currPageID = WizardPageID.ResultPage;
          ShowPage(WizardPageID.ResultPage);
          break;
        case WizardPageID.ResultPage:
          // currPageID is ResultPage here, so Window_Closing lets the window close without asking.
          this.Close();
          break;
      }
    }

    private void ShowPage(WizardPageID pageID)
    {
      // Clearing first detaches the previous page, because the same page instances are reused and
      // a panel cannot hold one element twice.
      GridPageContent.Children.Clear();

      WizardPage currPage;

      switch (pageID)
      {
        case WizardPageID.RequestPage:
          currPage = pageReq;
          BtnNext.Content = (string)Application.Current.FindResource("resStrActivate");
          break;
        case WizardPageID.ResultPage:
          currPage = pageRes;
          // Back appears only for a non-zero result, letting the user return to the request page.
          BtnBack.Visibility = (ActRes != 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
          BtnNext.Content = (string)Application.Current.FindResource("resStrFinish");
          break;
        default:
          // Unlisted IDs fall back to the request page and leave the buttons unchanged.
          currPage = pageReq;
          break;
      }

      GridPageContent.Children.Add(currPage);
    }
  }
}
