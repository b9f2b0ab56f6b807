/*
 * Abstract base for the signing-method view models. It holds the shared SigningSettings, edits and
 * validates the timestamp server URL, and leaves DisplayName and Sign to subclasses, which extend
 * Save with their own fields.
 */
using System.Collections.ObjectModel;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Signature;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.RightsManagement;

namespace SelraTix.UI.MSISigning
{
    internal abstract class SigningMethodViewModel : NotifyDataErrorInfoSupport2
    {
        /// <summary>
        /// Default timestamp servers; the first is used when the settings hold no URL.
        /// </summary>
        public static ReadOnlyCollection<string> TimestampServers { get; } = new ReadOnlyCollection<string>(new Collection<string>
        {
            "http://timestamp.acs.microsoft.com"
        });

        private readonly SigningSettings _signingSettings;
        private string _timeStampServerUrl;

        public abstract string DisplayName { get; }

        internal abstract void Sign(string signable);

        public SigningMethodViewModel(SigningSettings signingSettingsConfig)
        {
            _signingSettings = signingSettingsConfig;
            // An empty stored URL falls back to the first default server, so a fresh configuration
            // still gets a timestamp URL.
            _timeStampServerUrl = _signingSettings.TimeStampServerUrl.IsNotEmpty() ? _signingSettings.TimeStampServerUrl : TimestampServers.FirstOrDefault();
        }

        public SigningSettings SigningSettings => _signingSettings;

        [PropertyValidator(nameof(TimeStampServerUrl), Validator = typeof(UrlFormatValidator), Error = "Timestamp server is not a valid URL.", UpdateSourceOnError = true)]
        public string TimeStampServerUrl
        {
            get => _timeStampServerUrl;
            set => SetProperty(ref _timeStampServerUrl, value);
        }

        /// <summary>
        /// Writes only the timestamp URL; derived classes call this before writing their own
        /// settings.
        /// </summary>
        internal virtual void Save()
        {
            SigningSettings.TimeStampServerUrl = _timeStampServerUrl;
        }

        internal class UrlFormatValidator : IPropertyValidator
        {
            public virtual bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                if (objectToValidate is not string value)
                    return true;

                if (string.IsNullOrEmpty(value))
                    return true;

                if (!Uri.TryCreate(value, UriKind.Absolute, out var uri))
                    return false;

                if (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp)
                    return false;

                return true;
            }
        }
    }
}
