/*
 * Runs one delegate on a BackgroundWorker while a modal WPF window shows a line of text and a
 * progress bar, and returns a DownloadDialogResult built from the completion event once the window
 * closes. The static Execute overloads fix the delegate's type, ExecuteInternal builds an owned
 * window, and the instance Execute starts the worker before ShowDialog so the completion handler
 * can close the window that ShowDialog waits on. Code inside the delegate talks back through the
 * static Report, ReportWithCancellationCheck and UpdateMaxCount helpers, which queue
 * ReportProgress calls that the ProgressChanged handler turns into text and a fixed step of the
 * bar. That step is 100 divided by the static MaxCount, which each new window resets to 100 and
 * which a "SetMax" report or UpdateMaxCount changes.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Brarenix.DraneVel.CaltaFen.vehicles {
    /// <summary>
    /// Interaction logic for DownloadProgressBar.xaml
    /// </summary>
    public partial class DownloadProgressBar : Window {
        /// <summary>
        /// Sets the bar's step per report to 100 / MaxCount, so the default of 100 gives one unit
        /// per report.
        /// </summary>
        private static double MaxCount = 100; // Maximal progress bar counted units

        /// <summary>
        /// Kept as a field so the ProgressChanged handler can read CancellationPending.
        /// </summary>
        private BackgroundWorker _worker;

        internal DownloadDialogResult Result { get; private set; }



        /// <summary>
        /// Resets the static MaxCount to 100 so a count set for an earlier window does not carry
        /// over; the bar's Maximum is left as it is, and only SetMax changes it.
        /// </summary>
        public DownloadProgressBar(DownloadDialogSettings settings) {
            InitializeComponent();

            ProgressBar1.IsIndeterminate = false;
            ProgressBar1.Minimum = 0;
            ProgressBar1.Value = 0;
            MaxCount = 100;
        }

        /// <summary>
        /// Rejects each close request routed to this handler by setting Cancel.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            e.Cancel = true;
        }

        /// <summary>
        /// Adds value_in to the current value rather than setting it: at 30, Update(5, "") gives 35
        /// and leaves the text alone. An empty text or a zero value skips that part. The text is
        /// set directly, so call this on the window's thread; only the value goes through
        /// Dispatcher.Invoke, and RangeBase keeps it between Minimum and Maximum.
        /// </summary>
        public void Update(double value_in, string text)
        {
            if (text != "")
                this.TextBlock1.Text = text;

            if(value_in != 0)
            {
                double new_val = ProgressBar1.Value + value_in;
                // The delegate matches DependencyObject.SetValue, so the dispatcher can call it
                // with the property and the new value as its arguments.
                UpdateProgressBarDelegate UpdateProgressBar = new UpdateProgressBarDelegate(ProgressBar1.SetValue);
                Dispatcher.Invoke(UpdateProgressBar, DispatcherPriority.Background, new object[] { RangeBase.ValueProperty, new_val });
            }
        }

        /// <summary>
        /// Changes only the bar's Maximum; the ProgressChanged step still uses MaxCount, so with
        /// Maximum 200 and MaxCount 100 a hundred reports fill half the bar.
        /// </summary>
        public void SetMax(double val)
        {
            ProgressBar1.Maximum = val;
        }

        /// <summary>
        /// Blocks in ShowDialog until the completion handler closes the window, then returns the
        /// result that handler built. Call it on the UI thread: the worker captures that thread's
        /// synchronization context, so ProgressChanged and RunWorkerCompleted run there, inside the
        /// ShowDialog message loop.
        /// </summary>
        internal DownloadDialogResult Execute(object operation) {
            if (operation == null) {
                throw new ArgumentNullException("operation");
            }

            DownloadDialogResult result = null;

            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;

            _worker.DoWork +=
                (s, e) => {
                    // Picks the call by the delegate's runtime type, and the static Execute
                    // overloads pass one of these six. Any other object throws here on the worker
                    // thread, and BackgroundWorker hands the exception to RunWorkerCompleted as
                    // e.Error instead of to the caller.
                    if (operation is Action) {
                        ((Action)operation).Invoke();
                    } else if (operation is Action<BackgroundWorker>) {
                        ((Action<BackgroundWorker>)operation).Invoke(s as BackgroundWorker);
                    } else if (operation is Action<BackgroundWorker, DoWorkEventArgs>) {
                        ((Action<BackgroundWorker, DoWorkEventArgs>)operation).Invoke(s as BackgroundWorker, e);
                    } else if (operation is Func<object>) {
                        // Only the Func forms fill e.Result, which reaches DownloadDialogResult
                        // through the completion arguments.
                        e.Result = ((Func<object>)operation).Invoke();
                    } else if (operation is Func<BackgroundWorker, object>) {
                        e.Result = ((Func<BackgroundWorker, object>)operation).Invoke(s as BackgroundWorker);
                    } else if (operation is Func<BackgroundWorker, DoWorkEventArgs, object>) {
                        e.Result = ((Func<BackgroundWorker, DoWorkEventArgs, object>)operation)
                                     .Invoke(s as BackgroundWorker, e);
                    } else {
                        throw new InvalidOperationException("Operation type is not supoorted");
                    }
                };

            _worker.RunWorkerCompleted +=
                (s, e) => {
                    // Writes the local that Execute returns; it is set before Close is queued, so
                    // it is in place when ShowDialog returns.
                    result = new DownloadDialogResult(e);
                    // Close is posted, not called, so it runs after this handler has returned;
                    // Send is the highest dispatcher priority.
                    this.Dispatcher
                        .BeginInvoke(
                            DispatcherPriority.Send,
                            new SendOrPostCallback(
                                (g) => {
                                    Close();
                                }),
                            null);
                };

            _worker.ProgressChanged +=
                (s, e) =>
                {
                    // Reports still queued once cancellation is requested are dropped, "SetMax"
                    // markers included.
                    if (!_worker.CancellationPending)
                    {
                        // The "SetMax" marker from Report(worker, max) sets the count of reports
                        // that fill the bar, as UpdateMaxCount does, and is not shown.
                        if ((e.UserState as string) == "SetMax")
                        {
                            MaxCount = Math.Max(e.ProgressPercentage, 1);
                            return;
                        }
                        // A null or non-string state clears the text.
                        TextBlock1.Text = (e.UserState as string) ?? string.Empty;
                        // percentProgress plays no part here: with MaxCount 4 each report adds 25,
                        // and the fourth fills a bar whose Maximum is 100.
                        double new_val = ProgressBar1.Value + (1.0 / MaxCount) * 100;
                        ProgressBar1.Value = new_val;
                    }
                };
            
            // The worker starts first because ShowDialog does not return until the window closes;
            // events raised meanwhile wait in the dispatcher queue until that loop runs.
            _worker.RunWorkerAsync();

            ShowDialog();

            return result;
        }

        public delegate void UpdateProgressBarDelegate(System.Windows.DependencyProperty dp, Object value);

        private void OnClosing(object sender, CancelEventArgs e) {
        }

        /// <summary>
        /// Each overload fixes the delegate type so exactly one DoWork branch matches; the shorter
        /// form passes null settings.
        /// </summary>
        internal static DownloadDialogResult Execute(Window owner, string label, Action operation) {
            return ExecuteInternal(owner, label, operation, null);
        }
        internal static DownloadDialogResult Execute(
            Window owner, string label, Action operation, DownloadDialogSettings settings) {
            return ExecuteInternal(owner, label, operation, settings);
        }

        internal static DownloadDialogResult Execute(
            Window owner, string label, Action<BackgroundWorker> operation) {
            return ExecuteInternal(owner, label, operation, null);
        }
        internal static DownloadDialogResult Execute(
            Window owner, string label, Action<BackgroundWorker> operation, DownloadDialogSettings settings) {
            return ExecuteInternal(owner, label, operation, settings);
        }

        internal static DownloadDialogResult Execute(
            Window owner, string label, Action<BackgroundWorker, DoWorkEventArgs> operation) {
            return ExecuteInternal(owner, label, operation, null);
        }
        internal static DownloadDialogResult Execute(
            Window owner, string label, Action<BackgroundWorker, DoWorkEventArgs> operation, DownloadDialogSettings settings) {
            return ExecuteInternal(owner, label, operation, settings);
        }

        internal static DownloadDialogResult Execute(Window owner, string label, Func<object> operationWithResult) {
            return ExecuteInternal(owner, label, operationWithResult, null);
        }
        internal static DownloadDialogResult Execute(
            Window owner, string label, Func<object> operationWithResult, DownloadDialogSettings settings) {
            return ExecuteInternal(owner, label, operationWithResult, settings);
        }

        internal static DownloadDialogResult Execute(Window owner, string label, Func<BackgroundWorker, object> operationWithResult) {
            return ExecuteInternal(owner, label, operationWithResult, null);
        }
        internal static DownloadDialogResult Execute(
            Window owner, string label, Func<BackgroundWorker, object> operationWithResult, DownloadDialogSettings settings) {
            return ExecuteInternal(owner, label, operationWithResult, settings);
        }

        internal static DownloadDialogResult Execute(
            Window owner, string label, Func<BackgroundWorker, DoWorkEventArgs, object> operationWithResult) {
            return ExecuteInternal(owner, label, operationWithResult, null);
        }
        internal static DownloadDialogResult Execute(
            Window owner, string label, Func<BackgroundWorker, DoWorkEventArgs, object> operationWithResult,
            DownloadDialogSettings settings) {
            return ExecuteInternal(owner, label, operationWithResult, settings);
        }

        /// <summary>
        /// Runs an Action with no settings and passes the result to at most one of the callbacks.
        /// </summary>
        internal static void Execute(
            Window owner, string label, Action operation,
            Action<DownloadDialogResult> successOperation, Action<DownloadDialogResult> failureOperation = null,
            Action<DownloadDialogResult> cancelledOperation = null) {
            var result = ExecuteInternal(owner, label, operation, null);
            // A dialog closed before its work ended has no result, and no callback runs.
            if (result == null) {
                return;
            }

            // Cancellation is checked before failure, so a cancelled run never goes to
            // failureOperation; successOperation runs only for a run that neither was cancelled
            // nor failed.
            if (result.Cancelled && cancelledOperation != null) {
                cancelledOperation(result);
            } else if (result.OperationFailed && failureOperation != null) {
                failureOperation(result);
            } else if (!result.Cancelled && !result.OperationFailed && successOperation != null) {
                successOperation(result);
            }
        }

        /// <summary>
        /// A new window per call resets MaxCount and belongs to owner through Owner.
        /// </summary>
        internal static DownloadDialogResult ExecuteInternal(
            Window owner, string label, object operation, DownloadDialogSettings settings) {

            var pdb = new DownloadProgressBar(settings) { Owner = owner };
            var res = pdb.Execute(operation);

            return res;
        }

        /// <summary>
        /// Returns true when cancellation is pending or e.Cancel was already set; once DoWork
        /// returns with e.Cancel set, BackgroundWorker marks the completion Cancelled.
        /// </summary>
        internal static bool CheckForPendingCancellation(BackgroundWorker worker, DoWorkEventArgs e) {
            if (worker.WorkerSupportsCancellation && worker.CancellationPending) {
                e.Cancel = true;
            }
            return e.Cancel;
        }

        internal static void Report(BackgroundWorker worker, int max) {
            if (worker.WorkerReportsProgress) {
                // The "SetMax" marker is passed as UserState; the ProgressChanged handler takes
                // max as the count of reports that fill the bar.
                worker.ReportProgress(max, "SetMax");
            }
        }

        /// <summary>
        /// The 0 sent as percentProgress is ignored by the handler, so each message still moves the
        /// bar one step.
        /// </summary>
        internal static void Report(BackgroundWorker worker, string message) {
            if (worker.WorkerReportsProgress) {
                worker.ReportProgress(0, message);
            }
        }
        /// <summary>
        /// string.Format runs on the worker thread; a bad format throws there and ends DoWork,
        /// reaching RunWorkerCompleted as e.Error.
        /// </summary>
        internal static void Report(BackgroundWorker worker, string format, params object[] arg) {
            if (worker.WorkerReportsProgress) {
                worker.ReportProgress(0, string.Format(format, arg));
            }
        }

        /// <summary>
        /// percentProgress is carried but not used by the handler, unless message is exactly
        /// "SetMax", where it becomes the count.
        /// </summary>
        internal static void Report(BackgroundWorker worker, int percentProgress, string message) {
            if (worker.WorkerReportsProgress) {
                worker.ReportProgress(percentProgress, message);
            }
        }
        internal static void Report(BackgroundWorker worker, int percentProgress, string format, params object[] arg) {
            if (worker.WorkerReportsProgress) {
                worker.ReportProgress(percentProgress, string.Format(format, arg));
            }
        }

        /// <summary>
        /// True means stop: e.Cancel is set and nothing is reported. False means the message was
        /// queued and work may go on.
        /// </summary>
        internal static bool ReportWithCancellationCheck(BackgroundWorker worker, DoWorkEventArgs e, string message) {

            if (CheckForPendingCancellation(worker, e)) {
                return (true);
            }

            if (worker.WorkerReportsProgress) {
                worker.ReportProgress(0, message);
            }

            return (false);
        }

        /// <summary>
        /// Unlike Report(worker, max), this writes MaxCount directly instead of through the
        /// handler, and its message then moves the bar one step of the new size: a count of 10
        /// makes this message add 10.
        /// </summary>
        internal static bool UpdateMaxCount(BackgroundWorker worker, DoWorkEventArgs e, string message, int count) {
            if (CheckForPendingCancellation(worker, e))
            {
                return (true);
            }

            // MaxCount is static and shared by every dialog; each new dialog sets it back to 100.
            // A count of zero is taken as one, so the step in ProgressChanged stays finite.
            MaxCount = Math.Max(count, 1);

            if (worker.WorkerReportsProgress)
            {
                worker.ReportProgress(0, message);
            }

            return (false);
        }

        /// <summary>
        /// Same order as the other checks: cancellation first, then the formatted message, so a bad
        /// format is never reached once cancelled.
        /// </summary>
        internal static bool ReportWithCancellationCheck(
            BackgroundWorker worker, DoWorkEventArgs e, string format, params object[] arg) {

            if (CheckForPendingCancellation(worker, e)) {
                return (true);
            }

            if (worker.WorkerReportsProgress) {
                worker.ReportProgress(0, string.Format(format, arg));
            }

            return (false);
        }

        /// <summary>
        /// Returns true without reporting when cancelled; otherwise queues the message with
        /// percentProgress and returns false.
        /// </summary>
        internal static bool ReportWithCancellationCheck(
            BackgroundWorker worker, DoWorkEventArgs e, int percentProgress, string message) {

            if (CheckForPendingCancellation(worker, e)) {
                return (true);
            }

            if (worker.WorkerReportsProgress) {
                worker.ReportProgress(percentProgress, message);
            }

            return (false);
        }

        /// <summary>
        /// Cancellation first, then a formatted report carrying percentProgress, which the handler
        /// reads only for a "SetMax" marker.
        /// </summary>
        internal static bool ReportWithCancellationCheck(
            BackgroundWorker worker, DoWorkEventArgs e, int percentProgress, string format, params object[] arg) {

            if (CheckForPendingCancellation(worker, e)) {
                return (true);
            }

            if (worker.WorkerReportsProgress) {
                worker.ReportProgress(percentProgress, string.Format(format, arg));
            }

            return (false);
        }
    }
}
