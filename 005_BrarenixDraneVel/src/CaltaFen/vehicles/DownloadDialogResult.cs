/*
 * Captures the outcome of a BackgroundWorker run from its completion event arguments. Cancellation
 * takes precedence over an error, and Result is copied only when the run neither was cancelled nor
 * failed, because reading e.Result in those cases throws.
 */
using Brarenix.DraneVel.Common;
using Brarenix.DraneVel.Properties;
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO.Compression;
using System.Web.Script.Serialization;
using System.Windows;

namespace Brarenix.DraneVel.CaltaFen.vehicles
{
    internal class DownloadDialogResult
    {
        public object Result { get; private set; }
        public bool Cancelled { get; private set; }
        public Exception Error { get; private set; }
        /// <summary>
        /// True only when the completed run reported an exception.
        /// </summary>
        public bool OperationFailed { get { return Error != null; } }

        public DownloadDialogResult(RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                this.Cancelled = true;
            }
            else if (e.Error != null)
            {
                this.Error = e.Error;
            }
            else
            {
                this.Result = e.Result;
            }
        }
    }
}
