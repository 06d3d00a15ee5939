using System;
using System.Windows;
using System.Windows.Controls;

namespace PelriZo
{
    ///<summary>
    /// WizardPages are where the heart of this sample  lives. This UserControl contains the UI that is displayed
    /// when the user interacts with your application.
    ///</summary>
  
    public enum WizardPageID : uint
    {
        /// <summary>
        /// Default for pages built with the parameterless constructor.
        /// </summary>
        _blank,
        RequestPage,
        ActivationPage,
        ResultPage
    }
    public partial class WizardPage : UserControl
    {
        /// <summary>
        /// The directive set the type to blank, but this should be changed in the standard WizardPage constructor.
        /// </summary>
        public WizardPageID Type { get; private set; }


        /// <summary>
        /// Constructor accepts the subclass's type, allowing the PresentationModel to decide for the user control
        /// which page to bring up next.
        /// </summary>
        /// <param name="type"></param>
        public WizardPage(WizardPageID type)
        {
            _pageid = type;
            // Type is set once here and is read-only from outside.
            this.Type = type;
            
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        public WizardPage()
            : this(WizardPageID._blank)
        {
        }

        /// <summary>
        /// Puts the control into its "In" visual state on load, without transition animation.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // When the user control loads, set the VisualStateManager to the UI's initial state.
            VisualStateManager.GoToState(this, "In", false);
        }



        /// <summary>
        /// Shortcut to allow direct access to a child control looked up by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public object GetTemplateChild(string name)
        {
            // Looks up a named element in this control's XAML namescope and returns null when the
            // name is not found.
            return this.FindName(name);
        }


    }
}
