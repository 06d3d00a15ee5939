namespace PelriZo
{
  /// <summary>
  ///   Page showing the progress of the activation
  /// </summary>
  public partial class PageActivation : WizardPage
  {
    /// <summary>
    /// Passes ActivationPage to the base, so PageID reports it.
    /// </summary>
    public PageActivation() : base(WizardPageID.ActivationPage)
    {
      // Required to initialize variables
      InitializeComponent();
    }
  }
}
