namespace LanraVia
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs jobs one after another on one background task: a caller signals the loop and blocks
    /// until the job reports completion.
    /// </summary>
    public class SameThreadLoopJobs<TReturn> : IDisposable where TReturn : class
    {
        private CancellationTokenSource _cancelTokenSource;
        private AutoResetEvent _signalLoop;
        private AutoResetEvent _signalJob;

        public void Dispose()
        {
            StopLoop();
        }

        public virtual TReturn DoJob(params object[] parameter) { return null; }

        protected virtual void InitLoop() { }

        protected virtual void CancelLoop() { }

        protected virtual void RenderJob() { }

        protected void ReportNewJob()
        {
            _signalLoop.Set();
            // Blocks until RenderJob calls ReportJobDone; if it never does, the caller waits
            // forever.
            _signalJob.WaitOne();
        }

        protected void ReportJobDone()
        {
            _signalJob.Set();
        }

        protected void RunLoop()
        {
            _cancelTokenSource = new CancellationTokenSource();
            var canceltoken = _cancelTokenSource.Token;

            _signalLoop = new AutoResetEvent(false);
            _signalJob = new AutoResetEvent(false);

            Task.Run(() =>
            {
                InitLoop();

                do
                {
                    _signalLoop.WaitOne();

                    // Wakes once per signal; StopLoop also signals, so RenderJob runs once more
                    // after cancellation before the loop exits.
                    RenderJob();
                } while (!canceltoken.IsCancellationRequested);

                CancelLoop();
            }, canceltoken).ContinueWith(t =>
            {
            });
        }

        protected void StopLoop()
        {
            _cancelTokenSource?.Cancel();
            // Setting the event frees the loop from WaitOne so it can see the cancellation.
            _signalLoop?.Set();
        }
    }
}
