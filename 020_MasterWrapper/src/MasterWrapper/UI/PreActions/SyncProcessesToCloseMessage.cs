namespace MasterWrapper.UI.PreActions
{
    /// <summary>
    /// Represents a message for synchronizing tasks between closures of process.
    /// </summary>
    internal class SyncProcessesToCloseMessage
    {
        /// <summary>
        /// Initializes a new instance of the SyncProcessesToCloseMessage class.
        /// </summary>
        /// <param name="processesToClose">A list of processes whose names will be written to the installation script in a collection format.</param>
        public SyncProcessesToCloseMessage(string processesToClose)
        {
            // Kept exactly as passed: the whole list travels as one string, neither split nor
            // checked here, and it cannot change after construction.
            ProcessesToClose = processesToClose;
        }

        /// <summary>
        /// Processes whose names will be written to the installation script in a collection format.
        /// </summary>
        public string ProcessesToClose { get; }
    }
}
