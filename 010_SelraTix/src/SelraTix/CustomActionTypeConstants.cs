/*
 * Holds Windows Installer custom action type codes as integer constants and has no logic of its
 * own. The values up to 0x36 fit in the low six bits and name where an action's code comes from,
 * and the higher values are flags whose bits sit above them, so one of each can be joined by
 * bitwise OR into a single type number.
 */
namespace SelraTix
{
    public static class CustomActionTypeConstants
    {
        public const int VbScriptInBinaryTable = 0x06;
        public const int VbScriptInCustomActionTable = 0x26;
        public const int VBScriptinFileTable = 0x16;
        public const int VBScriptinpathofProperty = 0x36;

        public const int ExeInBinaryTable = 0x02;
        public const int ExeInFileTable = 0x12;
        public const int ExeOnTargetPC = 0x22;
        public const int ExeInPathOfProperty = 0x32;

        public const int JScriptInBinaryTable = 0x05;
        public const int JScriptInCustomActionTable = 0x25;
        public const int JScriptInFileTable = 0x15;
        public const int JScriptinpathofProperty = 0x35;

        public const int DllInBinaryTable = 0x01;
        public const int DllInFileTable = 0x11;

        public const int DisplayErrorMessage = 0x13;
        public const int SetDirectory = 0x23;
        public const int SetProperty = 0x33;

        /// <summary>
        /// Bits 0x40 and 0x80 set waiting and exit-code handling. The zero entries here, for
        /// scheduling and for immediate context add no bits, so they stand for the case where no
        /// flag is set.
        /// </summary>
        public const int SynchronousWaitsForExitCode = 0x00;
        public const int SynchronousIgnoreExitCode = 0x40;
        public const int AsynchronousWaitsForExitCode = 0x80;
        public const int AsynchronousIgnoreExitCode = 0xC0;
        public const int SchedulingOptionAlways = 0x00;
        public const int SchedulingOptionExecuteFirstTime = 0x100;
        public const int SchedulingOptionExecuteOncePerProcess = 0x200;
        public const int SchedulingOptionExecuteOnlyAfterUISequence = 0x300;
        /// <summary>
        /// Example: ExeInBinaryTable 0x02 with AsynchronousIgnoreExitCode 0xC0 and
        /// ExecutionContextDeferredSystem 0xC00 gives 0x02 | 0xC0 | 0xC00 = 0xCC2, and each part
        /// can be read back because their bits do not overlap.
        /// </summary>
        public const int ExecutionContextImmediate = 0x000;
        public const int ExecutionContextDeferredUser = 0x400;
        public const int ExecutionContextRollbackUser = 0x500;
        public const int ExecutionContextCommitUser = 0x600;
        public const int ExecutionContextDeferredSystem = 0xC00;
        public const int ExecutionContextRollbackSystem = 0xD00;
        public const int ExecutionContextCommitSystem = 0xE00;
        /// <summary>
        /// Each terminal-services-aware context is the matching deferred, rollback or commit user
        /// value plus the bit 0x4000.
        /// </summary>
        public const int ExecutionContextDeferredTSAware = 0x4400;
        public const int ExecutionContextRollbackTSAware = 0x4500;
        public const int ExecutionContextCommitTSAwar = 0x4600;

        /// <summary>
        /// These two flags use bits 0x2000 and 0x1000, which no other value here sets.
        /// </summary>
        public const int DisableLogging = 0x2000;
        public const int x64Script = 0x1000;
    }
}
