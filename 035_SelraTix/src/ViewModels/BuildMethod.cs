/*
 * Defines a fixed set of build methods as shared instances, and the private constructor stops any
 * others being made. ToString returns the display text.
 */
using System.Collections.Generic;

namespace SelraTix.ViewModels
{
    public sealed class BuildMethod
    {
        private readonly string name;

        public static readonly BuildMethod BuildCabsInside = new("Build CAB inside msi");

        public static readonly BuildMethod BuildCabsOutside = new("Build CAB outside msi");

        public static readonly BuildMethod Noncompressed = new("Build as Noncompressed");

        /// <summary>
        /// None belongs to neither list below.
        /// </summary>
        public static readonly BuildMethod None = new("None");

        public static readonly IReadOnlyCollection<BuildMethod> All = new List<BuildMethod>
        {
            BuildCabsInside, BuildCabsOutside, Noncompressed
        }.AsReadOnly();

        /// <summary>
        /// This is All without BuildCabsInside.
        /// </summary>
        public static readonly IReadOnlyCollection<BuildMethod> AllForTransform = new List<BuildMethod>
        {
            BuildCabsOutside, Noncompressed
        }.AsReadOnly();

        private BuildMethod(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
