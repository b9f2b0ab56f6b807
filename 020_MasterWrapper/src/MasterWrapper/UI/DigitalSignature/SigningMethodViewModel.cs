using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;
using SelraTix.Signature;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Validation;

namespace MasterWrapper.UI.DigitalSignature;

/// <summary>
/// Base of each signing method: the timestamp server every method shares, saving to the signing
/// settings, and the progress text for one file.
/// </summary>
internal abstract partial class SigningMethodViewModel : ObservableValidatorExt, ISigningMethodViewModel
{
    public static ReadOnlyCollection<string> TimestampServers { get; } = new(["http://timestamp.acs.microsoft.com"]);

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [ValidUrl(ErrorMessage = "Timestamp server is not a valid URL.")]
    [property: DataCardMetadata(Name = "Timestamp server", ItemSource = nameof(TimestampServers), IsEditable = true)]
    private string? _timeStampServerUrl;

    protected SigningMethodViewModel(SigningSettings signingSettings)
    {
        SigningSettings = signingSettings;
        // An empty saved URL falls back to the first listed server.
        _timeStampServerUrl = signingSettings.TimeStampServerUrl.IsNotEmpty() ? signingSettings.TimeStampServerUrl : TimestampServers.FirstOrDefault();
    }

    protected SigningMethodViewModel(SigningMethodViewModel self)
    {
        SigningSettings = self.SigningSettings;
        _timeStampServerUrl = self._timeStampServerUrl;
    }

    public SigningSettings SigningSettings { get; }

    public abstract string DisplayName { get; }

    public abstract string ConfigName { get; }

    public abstract void Sign(string projectLocation, IEnumerable<string> signables, ProgressCallback progressCallback);

    public abstract ISigningMethodViewModel Clone();

    /// <summary>
    /// Overrides write their own fields first and then call this, which saves the file.
    /// </summary>
    public virtual void SaveToSettings()
    {
        SigningSettings.TimeStampServerUrl = TimeStampServerUrl;
        SigningSettings.SelectedSigningMethod = ConfigName;
        SigningSettings.Save();
    }

    protected static string FormatSigningFileMessage(string signable) => $"Signing {Path.GetFileName(signable)}...";

    /// <summary>
    /// An absolute http or https URL; empty passes (Required reports it where it is needed).
    /// </summary>
    public class ValidUrlAttribute : ValidationAttribute
    {
        public override bool IsValid(object? value)
        {
            if (value is not string text || text.IsEmpty())
            {
                return true;
            }

            return Uri.TryCreate(text, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp);
        }
    }
}
