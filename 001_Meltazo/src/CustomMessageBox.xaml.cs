/*
 * Shows a modal message dialog whose buttons are built at run time from a MessageBoxButton value,
 * and returns the result of the button that closed it. Each button carries its MessageBoxResult in
 * Tag; the click handler copies it into a field and closes the window, and ShowDialogWith returns
 * that field once ShowDialog comes back. The title grid drags the window, and the close button
 * closes it with MessageBoxResult.None.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Stays None when the window is closed without a result button, for example through
        /// btnClose.
        /// </summary>
        private MessageBoxResult MsgBoxResult = MessageBoxResult.None;

        public CustomMessageBox()
        {
            InitializeComponent();    
        }

        public MessageBoxResult ShowDialogWith(string AMessageBoxText, string ACaption, MessageBoxButton AButton)
        {
            lblMainTitle.Content = ACaption;
            tbMessage.Text = AMessageBoxText;

            // set message box buttons, depending on user parameters
            InitializeButtons(AButton);

            // go back to ShowDialog mode
            ShowDialog();
            // Reached only after the window has closed, because ShowDialog blocks until then.
            return MsgBoxResult;
        }


        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region MessageBox buttons

        private void InitializeButtons(MessageBoxButton AButton)
        {
            // Clearing first keeps buttons from an earlier call from piling up; a MessageBoxButton
            // value not matched below leaves the grid empty.
            gridButtons.Children.Clear();
            switch (AButton)
            {
                case MessageBoxButton.OK:
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrOK"), MessageBoxResult.OK);
                    break;
                case MessageBoxButton.OKCancel:
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrOK"), MessageBoxResult.OK);
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrCancel"), MessageBoxResult.Cancel);
                    break;
                case MessageBoxButton.YesNo:
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrYes"), MessageBoxResult.Yes);
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrNo"), MessageBoxResult.No);
                    break;
                case MessageBoxButton.YesNoCancel:
                    // YesNoCancel adds Yes, No and Cancel in that order, each labelled from the
                    // string resources.
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrYes"), MessageBoxResult.Yes);
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrNo"), MessageBoxResult.No);
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrCancel"), MessageBoxResult.Cancel);
                    break;
            }
        }

        /// <summary>
        /// With AIsDefault true the button answers Enter; the calls in InitializeButtons all keep
        /// it false.
        /// </summary>
        private void CreateControlButton(string AText, MessageBoxResult AMsgBoxResult, bool AIsDefault = false)
        {
            Button ButtonControl = new Button();
            // A missing style yields null, which leaves the button with its default look.
            ButtonControl.Style = GetLocalResourceStyle("MessageBoxButtonStyle");
            ButtonControl.Content = AText;
            ButtonControl.Tag = AMsgBoxResult;
            ButtonControl.IsDefault = AIsDefault;
            ButtonControl.Click += new RoutedEventHandler(OnControlButtonClick);
        
            gridButtons.Children.Add(ButtonControl);
        }

        private void OnControlButtonClick(object sender, RoutedEventArgs e)
        {   
            if (sender is Button)
            {
                // A button whose Tag is not a MessageBoxResult still closes the window but keeps
                // the earlier result.
                if (((Button)(sender)).Tag is MessageBoxResult)
                {
                    MsgBoxResult = (MessageBoxResult)((Button)(sender)).Tag;
                }
            }

            Close();
        }
        #endregion

        #region Implementation
        public Style GetLocalResourceStyle(String ResName)
        {
            Style LocalResourceStyle = null;

            try
            {
                // FindResource throws when the key is not found, and the cast throws when the
                // resource is not a Style; both return null.
                LocalResourceStyle = (Style)this.FindResource(ResName);
            }
            catch (Exception)
            {    
            }

            return LocalResourceStyle;
        }

        public double GetLocalResourceDouble(String ResName)
        {
            double Value = 0.0;

            try
            {
                // Unboxing needs an actual double: a resource stored as an int or a string fails
                // the cast, and both that and a missing key return 0.0.
                Value = (double)this.FindResource(ResName);
            }
            catch (Exception)
            {
            }

            return Value;
        }
        #endregion // Implementation


    }
}
