/*
 * Names the two fixed points at which a custom action can run, as EnumString values.
 */
namespace SelraTix.Package
{
    public class MsiCustomActionSequence : EnumString
    {
        /// <summary>
        /// The constructor is public, so values other than the two named ones can be created.
        /// </summary>
        public MsiCustomActionSequence(string name) : base(name) { }

        public static readonly MsiCustomActionSequence StartOfExecution = new MsiCustomActionSequence("StartOfExecution");
        public static readonly MsiCustomActionSequence EndOfExecution = new MsiCustomActionSequence("EndOfExecution");
    }
}
