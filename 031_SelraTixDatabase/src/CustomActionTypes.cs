/*
 * Integer codes for Windows Installer custom action types and their option flags. A Type column
 * value is made by adding one base value to one value from each option group.
 */
namespace SelraTix.Database
{
    public static class CustomActionTypes
    {
        /// <summary>
        /// Base source and target kinds; e.g. ExeInFileTable 18 plus AsynchronousIgnoreExitCode 192
        /// plus ExecutionContextDeferredSystem 3072 gives 3282.
        /// </summary>
        public const int VbScriptInBinaryTable = 6;

        public const int VbScriptInCustomActionTable = 38;

        public const int VBScriptinFileTable = 22;

        public const int VBScriptinpathofProperty = 54;

        public const int ExeInBinaryTable = 2;

        public const int ExeInFileTable = 18;

        public const int ExeOnTargetPC = 34;

        public const int ExeInPathOfProperty = 50;

        public const int JScriptInBinaryTable = 5;

        public const int JScriptInCustomActionTable = 37;

        public const int JScriptInFileTable = 21;

        public const int JScriptinpathofProperty = 53;

        public const int DllInBinaryTable = 1;

        public const int DllInFileTable = 17;

        public const int DisplayErrorMessage = 19;

        public const int SetDirectory = 35;

        public const int SetProperty = 51;

        /// <summary>
        /// The zero member means neither the 64 nor the 128 bit is set, so test return handling by
        /// masking with 192 and comparing, not with AND alone.
        /// </summary>
        public const int SynchronousWaitsForExitCode = 0;

        public const int SynchronousIgnoreExitCode = 64;

        public const int AsynchronousWaitsForExitCode = 128;

        public const int AsynchronousIgnoreExitCode = 192;

        /// <summary>
        /// Read scheduling by masking with 768; the zero member again means no bit is set.
        /// </summary>
        public const int SchedulingOptionAlways = 0;

        public const int SchedulingOptionExecuteFirstTime = 256;

        public const int SchedulingOptionExecuteOncePerProcess = 512;

        public const int SchedulingOptionExecuteOnlyAfterUISequence = 768;

        /// <summary>
        /// Context values overlap other groups: DeferredSystem 3072 contains DeferredUser's 1024,
        /// and RollbackUser 1280 shares the 256 bit with SchedulingOptionExecuteFirstTime.
        /// </summary>
        public const int ExecutionContextImmediate = 0;

        public const int ExecutionContextDeferredUser = 1024;

        public const int ExecutionContextRollbackUser = 1280;

        public const int ExecutionContextCommitUser = 1536;

        public const int ExecutionContextDeferredSystem = 3072;

        public const int ExecutionContextRollbackSystem = 3328;

        public const int ExecutionContextCommitSystem = 3584;

        public const int ExecutionContextDeferredTSAware = 17408;

        public const int ExecutionContextRollbackTSAware = 17664;

        public const int ExecutionContextCommitTSAwar = 17920;

        public const int DisableLogging = 8192;

        public const int X64Script = 4096; // Runs the script as x64.
    }
}
