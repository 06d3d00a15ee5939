namespace PelriZo
{
  /// <summary>
  ///   Page showing the progress of the activation
  /// </summary>
  public partial class PageActivation : ZalreNorPage
  {
    /// <summary>
    /// Passes ActivationPage to the base, so PageID reports it.
    /// </summary>
    public PageActivation() : base(ZalreNorPageID.ActivationPage)
    {
      // Required to initialize variables
      InitializeComponent();
    }
  }
}
