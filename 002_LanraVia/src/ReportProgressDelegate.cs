namespace LanraVia
{
    /// <summary>
    /// Reports the progress of a long job. percent is 0 when unknown. The answer is false when the
    /// user cancelled; a worker then stops.
    /// </summary>
    public delegate bool ReportProgressDelegate(string message, eReportStatus status = eReportStatus.Info, int percent = 0);
}
