namespace PelriZo
{
  using System.Windows.Controls;

  /// <summary>
  ///   Base class of the wizard pages
  /// </summary>
  public partial class ZalreNorPage : UserControl
  {
    protected ZalreNorPageID _pageid;
    protected bool bUpdateUI;
    protected bool bFirstLaunch = true;

    public ZalreNorPageID PageID
    {
      get
      {
        return _pageid;
      }
    }

    /// <summary>
    /// These hooks do nothing unless a page overrides them.
    /// </summary>
    public virtual void ResetPage(bool AUpdateNow)
    {
    }

    public virtual void RevertSettings()
    {
    }

    public virtual void SelectCurrentPage(ZalreNorPageID APageID)
    {
    }
  }
}
