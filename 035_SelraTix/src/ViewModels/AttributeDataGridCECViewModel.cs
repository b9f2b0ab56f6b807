using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Editor of a bit-flag column (an attribute value lookup): the number and a menu of the flags,
    /// kept in step both ways. Bits no group knows are kept as they are. The number is shown in
    /// hexadecimal when chosen (saved in the app settings).
    /// </summary>
    public class AttributeDataGridCECViewModel : DefaultMsiDataObjectCECViewModel
    {
        private const string SingleGroupType = "Single";
        private readonly List<BaseAttributeCECValueGroup> _groups = new List<BaseAttributeCECValueGroup>();
        private bool _isHex;
        private bool _updatingFromGroups;

        public AttributeDataGridCECViewModel(MsiDataObject dataObject, AttributeValueLookup lookup)
            : base(dataObject)
        {
            Lookup = lookup;
            _isHex = DependencyManager.Find<MpAppSettingsConfig>()?.UseHexInEditor == true;

            foreach (var groupAttributes in lookup.Attributes.GroupBy(x => x.GroupName))
            {
                var groupType = lookup.GroupDefinitions?.FirstOrDefault(x => x.GroupName == groupAttributes.Key)?.GroupType;
                BaseAttributeCECValueGroup group = SingleGroupType.Equals(groupType)
                    ? new SingleAttributeCECValueGroup(this, groupAttributes.Key)
                    : new FlagsAttributeCECValueGroup(this, groupAttributes.Key);

                foreach (var attribute in groupAttributes)
                {
                    group.AddValue(new AttributeCECValue(group, attribute.Value, attribute.Description) { AddSeperatorAfter = attribute.AddSeperatorAfter });
                }

                _groups.Add(group);
            }

            var total = ParseValue(dataObject.ValueAsString()) ?? 0;
            base.Value = Format(total);
            UpdateGroups(total);

            SwitchHexDecCommand = new CommandDelegate(SwitchHexDec);
        }

        public AttributeValueLookup Lookup { get; }

        public IReadOnlyList<BaseAttributeCECValueGroup> Groups => _groups;

        public ICommand SwitchHexDecCommand { get; }

        public bool IsHex => _isHex;

        /// <summary>
        /// Typing a number checks the flags it contains.
        /// </summary>
        public override object Value
        {
            get => base.Value;
            set
            {
                base.Value = value;
                if (!_updatingFromGroups && ParseValue(value.SafeToString()) is int total)
                {
                    UpdateGroups(total);
                }
            }
        }

        public override void FinishEditing()
        {
            // The cell always takes the decimal number.
            var total = ParseValue(Value.SafeToString());
            base.Value = total.HasValue ? total.Value.ToString(CultureInfo.InvariantCulture) : Value;
            base.FinishEditing();
        }

        /// <summary>
        /// A flag was checked or unchecked: the number is built from the groups.
        /// </summary>
        internal void OnGroupChanged()
        {
            var current = ParseValue(Value.SafeToString()) ?? 0;
            var knownBits = _groups.Aggregate(0, (mask, group) => mask | group.Mask);
            var total = (current & ~knownBits) | _groups.Aggregate(0, (sum, group) => sum | group.GetValue());

            _updatingFromGroups = true;
            try
            {
                Value = Format(total);
            }
            finally
            {
                _updatingFromGroups = false;
            }
        }

        private void UpdateGroups(int total)
        {
            foreach (var group in _groups)
            {
                group.SetValue(total);
            }
        }

        private void SwitchHexDec()
        {
            var total = ParseValue(Value.SafeToString());
            _isHex = !_isHex;
            var settings = DependencyManager.Find<MpAppSettingsConfig>();
            if (settings != null)
            {
                settings.UseHexInEditor = _isHex;
                settings.Save();
            }

            if (total.HasValue)
            {
                _updatingFromGroups = true;
                try
                {
                    Value = Format(total.Value);
                }
                finally
                {
                    _updatingFromGroups = false;
                }
            }

            OnPropertyChanged(nameof(IsHex));
        }

        private string Format(int value)
        {
            return _isHex ? "0x" + value.ToString("X", CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Decimal or "0x" hexadecimal text; null when it is neither.
        /// </summary>
        private static int? ParseValue(string text)
        {
            text = text?.Trim();
            if (text.IsEmpty())
            {
                return null;
            }

            if (text.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase))
            {
                return int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var hex) ? hex : null;
            }

            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : null;
        }
    }
}
