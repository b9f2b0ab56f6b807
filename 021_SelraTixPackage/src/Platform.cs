/*
 * Closed set of target architectures: the constructor is private, so only these five instances
 * exist. Names are stored as written: lowercase x86 and x64, capitalised Arm, Arm64 and Neutral.
 */
namespace SelraTix.Package
{
    public sealed class Platform : EnumString
    {
        private Platform(string name)
            : base(name) { }

        public static readonly Platform X86 = new Platform("x86");
        public static readonly Platform X64 = new Platform("x64");
        public static readonly Platform Arm = new Platform("Arm");
        public static readonly Platform Arm64 = new Platform("Arm64");
        public static readonly Platform Neutral = new Platform("Neutral");
    }
}
