/*
 * Integer codes that are ORed together to build a Windows Installer custom action type: a small
 * base code for the action's kind and where its code lives, plus flag groups for return handling,
 * scheduling, execution context and extra options.
 */
namespace SelraTix.Database
{
    public static class CustomActionTypeConstants
    {
        /// <summary>
        /// Every base code here is at most 54, below 0x40, so it never collides with the flag
        /// groups; use one base code per action.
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
        /// Return-handling group: pick one of these and OR it with a base code, e.g. ExeInFileTable
        /// 18 | 0x40 gives 82.
        /// </summary>
        public const int SynchronousWaitsForExitCode = 0x00;
        public const int SynchronousIgnoreExitCode = 0x40;
        public const int AsynchronousWaitsForExitCode = 0x80;
        public const int AsynchronousIgnoreExitCode = 0xC0;
        public const int SchedulingOptionAlways = 0x000;
        public const int SchedulingOptionExecuteFirstTime = 0x100;
        public const int SchedulingOptionExecuteOncePerProcess = 0x200;
        public const int SchedulingOptionExecuteOnlyAfterUISequence = 0x300;
        /// <summary>
        /// The rollback and commit values reuse the 0x100 and 0x200 bits of the scheduling group;
        /// e.g. 0xC00 | DllInBinaryTable 1 gives 0xC01 (3073).
        /// </summary>
        public const int ExecutionContextImmediate = 0x000;
        public const int ExecutionContextDeferredUser = 0x400;
        public const int ExecutionContextRollbackUser = 0x500;
        public const int ExecutionContextCommitUser = 0x600;
        public const int ExecutionContextDeferredSystem = 0xC00;
        public const int ExecutionContextRollbackSystem = 0xD00;
        public const int ExecutionContextCommitSystem = 0xE00;
        /// <summary>
        /// Adds bit 0x4000 to a user context, e.g. 0x400 | 0x4000 = 0x4400.
        /// </summary>
        public const int ExecutionContextDeferredTSAware = ExecutionContextDeferredUser | 0x4000;
        public const int ExecutionContextRollbackTSAware = ExecutionContextRollbackUser | 0x4000;
        public const int ExecutionContextCommitTSAwar = ExecutionContextCommitUser | 0x4000;
        public const int DisableLogging = 0x2000;
        public const int x64Script = 0x1000;
    }
}
