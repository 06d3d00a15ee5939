/*
 * Shows the outcome of the last activation attempt. It maps MainWindow.ActRes to a localized
 * message from the application resources and writes it into lblActivationRes, putting the numeric
 * result code into error messages.
 */
namespace PelriZo
{
   using System.Windows.Controls;
   using System.Windows;
   using System;

   /// <summary>
   ///   Page showing the result of the activation
   /// </summary>
   public partial class PageResult : WizardPage
   {
      public PageResult() : base(WizardPageID.ResultPage)
      {
         // Required to initialize variables
         InitializeComponent();
      }

      public void Page_Loaded(Object sender, RoutedEventArgs e)
      {
        // Reads ActRes when called, so each time the page is shown again it shows the latest
        // attempt.
        InitActivationResultMessage();
      }

      public void InitActivationResultMessage()
      {
        // A value not listed below leaves the label's previous text unchanged.
        switch (MainWindow.ActRes)
        {
          case ActivationResult.Success:
            // The success text is used as-is; the error branches pass the code as format argument
            // {0}.
            lblActivationRes.Text =  (string)Application.Current.FindResource("resStrSuccessfulActivation");
            break;
          case ActivationResult.MaxActivationReach:
            // For example, a result with underlying value 5 puts 5 wherever the resource string
            // has {0}.
            lblActivationRes.Text = String.Format((string)Application.Current.FindResource("resStrErrorActivationLimit"), (int)MainWindow.ActRes);
            break;
          case ActivationResult.InvalidKey:
            lblActivationRes.Text = String.Format((string)Application.Current.FindResource("resStrErrorIncorrectKey"), (int)MainWindow.ActRes);            
            break;
          case ActivationResult.KeyAndProductUnmatch:
            // Several different results share the unknown-error text and differ only in the code
            // placed into it.
            lblActivationRes.Text = String.Format((string)Application.Current.FindResource("resStrErrorUnknownError"), (int)MainWindow.ActRes);        
            break;
          case ActivationResult.LicenseGenerationFail:
            lblActivationRes.Text = String.Format((string)Application.Current.FindResource("resStrErrorUnknownError"), (int)MainWindow.ActRes);
            break;
          case ActivationResult.UnknownError:
            lblActivationRes.Text = String.Format((string)Application.Current.FindResource("resStrErrorUnknownError"), (int)MainWindow.ActRes);
            break;
          case ActivationResult.ConnectionError:
            lblActivationRes.Text = String.Format((string)Application.Current.FindResource("resStrErrorConnecting"), (int)MainWindow.ActRes);
            break;
          case ActivationResult.InvalidResponse:
            lblActivationRes.Text = String.Format((string)Application.Current.FindResource("resStrErrorUnknownError"), (int)MainWindow.ActRes);
            break;
          case ActivationResult.InvalidErrorCode:
            lblActivationRes.Text = String.Format((string)Application.Current.FindResource("resStrErrorUnknownError"), (int)MainWindow.ActRes);
            break;
          case ActivationResult.InsufficientPermision:
            lblActivationRes.Text = String.Format((string)Application.Current.FindResource("resStrErrorUnknownError"), (int)MainWindow.ActRes);
            break;
        }
      }

    
   }
}
