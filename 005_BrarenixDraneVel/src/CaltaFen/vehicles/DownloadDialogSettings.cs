namespace Brarenix.DraneVel.CaltaFen.vehicles
{
    /// <summary>
    /// Options handed to DownloadProgressBar and its Execute helpers; null means the defaults.
    /// The dialog reads none of them yet.
    /// </summary>
    public class DownloadDialogSettings
    {
    }
}
