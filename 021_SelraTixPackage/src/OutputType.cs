/*
 * Names the two output formats, msi and msix, as string-backed values. The public constructor also
 * admits other names.
 */
namespace SelraTix.Package
{
    public class OutputType : EnumString
    {
        public OutputType(string name)
            : base(name) { }

        public static readonly OutputType Msi = new OutputType("msi");
        public static readonly OutputType Msix = new OutputType("msix");
    }
}
