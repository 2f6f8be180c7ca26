namespace LanraVia
{
    /// <summary>
    /// A control that shows the progress of a job; ReportProgress fits ReportProgressDelegate and
    /// answers false once the user has cancelled, until Restart.
    /// </summary>
    public interface IReportProgressControl
    {
        bool ReportProgress(string message, eReportStatus status = eReportStatus.Info, int percent = 0);

        void Restart();
    }
}
