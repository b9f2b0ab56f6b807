using System;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// The installer ended with an error; ErrorCode is its return code and ShortMessage the system text for it.
    /// </summary>
    [Serializable]
    public class InstallException : Exception
    {
        public InstallException(int errorCode, string shortMessage)
            : base($"Installation failed with error {errorCode}: {shortMessage}")
        {
            ErrorCode = errorCode;
            ShortMessage = shortMessage;
        }

        public int ErrorCode { get; }

        public string ShortMessage { get; }
    }
}
