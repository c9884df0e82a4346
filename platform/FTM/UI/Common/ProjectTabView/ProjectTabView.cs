namespace FTM.UI.Common.ProjectTabView
{
    // The project tab views' namespace; the module's tab and change log files import it but use none of its types yet.
    internal static class ProjectTabView
    {
    }
}
