using System;
using System.Collections.Generic;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Callbacks that bracket a cascading row action, each given the progress dialog and the rows
    /// involved.
    /// </summary>
    public class CascadeActionCallbacks
    {
        /// <summary>
        /// completedBeforeEvent will be executed before - runs in UI - thread
        /// completedAfterEvent will be executed after - runs in UI - thread
        /// </summary>
        public Action<WorkerWithProgressDialog, IEnumerable<MsiDataRow>> CompletedBeforeEvent { get; set; }

        public Action<WorkerWithProgressDialog, IEnumerable<MsiDataRow>> CompletedAfterEvent { get; set; }
    }
}
