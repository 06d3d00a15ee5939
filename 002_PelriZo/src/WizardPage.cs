/*
 * Base of the wizard pages: it exposes the stored page ID through PageID and offers virtual hooks
 * that subclasses may override, whose default bodies do nothing.
 */
namespace PelriZo
{
  using System.Windows.Controls;

  /// <summary>
  ///   Base class of the wizard pages
  /// </summary>
  public partial class WizardPage : UserControl
  {
    protected WizardPageID _pageid;
    protected bool bUpdateUI;
    protected bool bFirstLaunch = true;

    public WizardPageID PageID
    {
      get
      {
        return _pageid;
      }
    }

    public virtual void ResetPage(bool AUpdateNow)
    {
    }

    public virtual void RevertSettings()
    {
    }

    public virtual void SelectCurrentPage(WizardPageID APageID)
    {
    }
  }
}
