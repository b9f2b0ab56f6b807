using System;
using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// Data is typed object, so each runtime type it may hold must be declared as a KnownType for
    /// serialization.
    /// </summary>
    [DataContract]
    [KnownType(typeof(double))]
    [KnownType(typeof(ProcessConflict[]))]
    [KnownType(typeof(PromptAppAfterInstall[]))]
    [KnownType(typeof(InstallException))]
    public class UpdateProgress
    {
        [DataMember]
        public UpdateStage Stage { get; set; }

        [DataMember]
        public bool CanCancel { get; set; }

        [DataMember]
        public UpdateProgressData Data { get; set; }

        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Set with the Failed stage: what stopped the update (an InstallException when the installer failed).
        /// </summary>
        [DataMember]
        public Exception UpdateError { get; set; }
    }
}
