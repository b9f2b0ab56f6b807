/*
 * Exception that carries an SDK Error object and keeps it whole for callers.
 */
using pmpc.appcatbroker.sdk.Models;
using System;

namespace SelraTix.Toolbox.UI.PMPC
{
    class PMPCApiException : Exception
    {
        /// <summary>
        /// The message is built as "&lt;Message&gt; (&lt;Code&gt;)", and the Error's Exception
        /// becomes the inner exception.
        /// </summary>
        public PMPCApiException(Error error) : base($"{error.Message} ({error.Code})", error.Exception)
        {
            Error = error;
        }

        public Error Error { get; }

        public const string OperationCancelled = "OPERATION_CANCELLED";
    }
}
