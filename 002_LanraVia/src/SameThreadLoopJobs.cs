/*
 * Runs jobs one at a time on a single background task. RunLoop starts a loop that waits for a
 * signal. ReportNewJob sends that signal and blocks the caller until RenderJob calls
 * ReportJobDone, so all rendering happens on the loop's task while callers wait. InitLoop and
 * CancelLoop run on that same task, before the first job and after the last. A fault in the loop
 * reaches the waiting caller and later callers as InvalidOperationException until RunLoop runs
 * again.
 */
namespace LanraVia
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class SameThreadLoopJobs<TReturn> : IDisposable where TReturn : class
    {
        private CancellationTokenSource _cancelTokenSource;
        private AutoResetEvent _signalLoop;
        private AutoResetEvent _signalJob;
        private volatile Exception _loopFault;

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
            if (_loopFault != null)
                throw new InvalidOperationException("The job loop has stopped because of an error.", _loopFault);
            _signalLoop.Set();
            // Blocks until RenderJob calls ReportJobDone or the loop ends with an error; if
            // neither happens, the caller waits forever.
            _signalJob.WaitOne();
            if (_loopFault != null)
                throw new InvalidOperationException("The job loop has stopped because of an error.", _loopFault);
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
            _loopFault = null;

            Task.Run(() =>
            {
                InitLoop();

                do
                {
                    // StopLoop also sets this signal, so after a stop RenderJob still runs once
                    // more before the token is checked and the loop exits.
                    _signalLoop.WaitOne();

                    RenderJob();
                } while (!canceltoken.IsCancellationRequested);

                CancelLoop();
            }, canceltoken).ContinueWith(t =>
            {
                // A fault after StopLoop is left out, so a loop restarted meanwhile is not
                // stopped by it.
                if (t.IsFaulted && !canceltoken.IsCancellationRequested)
                {
                    _loopFault = t.Exception;
                    _signalJob.Set();
                }
            });
        }

        protected void StopLoop()
        {
            // Cancel comes first because the loop checks the token only after the woken RenderJob
            // returns.
            _cancelTokenSource?.Cancel();
            _signalLoop?.Set();
        }
    }
}
