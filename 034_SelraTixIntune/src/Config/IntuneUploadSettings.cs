/*
 * Exposes upload tuning settings, concurrency and transfer sizes, each as a user value and a
 * default value of the same key in the shared IntuneSettings store. Every getter falls back to a
 * built-in value when its slot is empty: a processor-based concurrency limit or an 8 MiB transfer
 * size.
 */
using System;
using System.Net.Http;
using SelraTix.Commons.Config;
using System.Runtime.CompilerServices;

namespace SelraTix.Intune.Config
{
    public class IntuneUploadSettings
    {
        private const int ConcurrencyMultiplier = 16;
        private const int ConcurrencyMultiplierThreshold = 5;
        private const int MinConcurrency = 32;
        private const int MaxConcurrency = 100;
        /// <summary>
        /// 8 * 1024 * 1024 = 8,388,608 bytes. It serves as both the initial and the maximum
        /// transfer size when nothing is stored.
        /// </summary>
        private const long DefaultTransferSize = 8 * 1024 * 1024;

        private readonly IntuneSettings _intuneSettings;

        public IntuneUploadSettings(IntuneSettings intuneSettings) 
        {
            _intuneSettings = intuneSettings;
        }

        /// <summary>
        /// Reads the user slot only. A stored default is not consulted before the computed value,
        /// so it is seen only through DefaultMaximumConcurrency.
        /// </summary>
        public int? MaximumConcurrency
        {
            get
            {
                int? maximumConcurrency = _intuneSettings.Get<int?>("Intune.Upload.MaximumConcurrency", false);
                return maximumConcurrency ?? MaxConcurrencyDefault();
            }
            set { _intuneSettings.Set("Intune.Upload.MaximumConcurrency", value, false); }
        }

        public int? DefaultMaximumConcurrency
        {
            get
            {
                int? maximumConcurrency = _intuneSettings.Get<int?>("Intune.Upload.MaximumConcurrency", true);
                return maximumConcurrency ?? MaxConcurrencyDefault();
            }
            // Unlike the user-facing setters, this one writes the default slot (true) rather than
            // the user value.
            set { _intuneSettings.Set("Intune.Upload.MaximumConcurrency", value, true);}
        }

        public long? InitialTransferSize
        {
            get { return _intuneSettings.Get<long?>("Intune.Upload.InitialTransferSize", false) ?? DefaultTransferSize; }
            set { _intuneSettings.Set("Intune.Upload.InitialTransferSize", value, false); }
        }

        public long? DefaultInitialTransferSize
        {
            get { return _intuneSettings.Get<long?>("Intune.Upload.InitialTransferSize", true) ?? DefaultTransferSize; }
            set { _intuneSettings.Set("Intune.Upload.InitialTransferSize", value, true); }
        }

        public long? MaximumTransferSize
        {
            get { return _intuneSettings.Get<long?>("Intune.Upload.MaximumTransferSize", false) ?? DefaultTransferSize ; }
            set { _intuneSettings.Set("Intune.Upload.MaximumTransferSize", value, false); }
        }

        public long? DefaultMaximumTransferSize
        {
            get { return _intuneSettings.Get<long?>("Intune.Upload.MaximumTransferSize", true) ?? DefaultTransferSize; }
            set { _intuneSettings.Set("Intune.Upload.MaximumTransferSize", value, true); }
        }

        /// <summary>
        /// Below 5 processors the result is 32; otherwise it is processors times 16, capped at 100.
        /// For example, 4 processors give 32, 5 give 80, 6 give 96, and 8 would give 128 but return
        /// 100.
        /// </summary>
        private static int MaxConcurrencyDefault()
        {
            int count = Environment.ProcessorCount;
            if (count < ConcurrencyMultiplierThreshold)
            {
                return MinConcurrency;
            }

            int calculatedDefault = count * ConcurrencyMultiplier;
            return calculatedDefault > MaxConcurrency ? MaxConcurrency : calculatedDefault;
        }
    }
}
