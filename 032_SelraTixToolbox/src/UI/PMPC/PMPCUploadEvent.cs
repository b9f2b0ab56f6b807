/*
 * A telemetry event named "PMPC Upload" from "SelraTix Toolbox", carrying a license.
 */
using SelraTix.Suite.Telemetry;

namespace SelraTix.Toolbox.UI.PMPC;

internal class PMPCUploadEvent : SelraTixSuiteEvent
{
    internal PMPCUploadEvent(SelraTix.Licensing.License license)
        : base("PMPC Upload", "SelraTix Toolbox", license)
    {
    }
}
