/*
 * Holds one program offered for launch after install: label, path, arguments and sort position.
 */
namespace SelraTix.Msi.EmbeddedUI
{
    internal class PromptAppAfterInstall
    {
        public string DisplayName { get; set; }
        public string FilePath { get; set; }
        public string Arguments { get; set; }
        public int Order { get; set; }
    }
}
