/*
 * Signing method with display and config names. It signs the given files for a project location
 * while reporting progress, and can clone itself and save to settings.
 */
using SelraTix.Commons;
using System.Collections.Generic;

namespace MasterWrapper.UI.DigitalSignature;

interface ISigningMethodViewModel
{
    public string DisplayName { get; }

    public string ConfigName { get; }

    void Sign(string projectLocation, IEnumerable<string> signables, ProgressCallback progressCallback);

    public ISigningMethodViewModel Clone();

    void SaveToSettings();
}
