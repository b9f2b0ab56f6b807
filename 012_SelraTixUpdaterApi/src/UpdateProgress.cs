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
    public class UpdateProgress
    {
        [DataMember]
        public UpdateStage Stage { get; set; }

        [DataMember]
        public bool CanCancel { get; set; }

        [DataMember]
        public object Data { get; set; }
    }
}
