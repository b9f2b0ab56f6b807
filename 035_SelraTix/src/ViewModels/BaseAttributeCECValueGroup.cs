using System.Collections.Generic;
using System.Linq;

using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// One group of flag values of an attribute column (GroupName in the cell value lookup). A
    /// group adds its part to the cell's total; how its values combine depends on the group type.
    /// </summary>
    public abstract class BaseAttributeCECValueGroup : NotifyPropertyChangedSupport
    {
        private readonly List<AttributeCECValue> _values = new List<AttributeCECValue>();

        protected BaseAttributeCECValueGroup(AttributeDataGridCECViewModel parent, string name)
        {
            Parent = parent;
            Name = name;
        }

        public AttributeDataGridCECViewModel Parent { get; }

        public string Name { get; }

        public IReadOnlyList<AttributeCECValue> Values => _values;

        /// <summary>
        /// The bits any value of this group uses.
        /// </summary>
        public int Mask => _values.Aggregate(0, (mask, value) => mask | value.Value);

        public void AddValue(AttributeCECValue value)
        {
            _values.Add(value);
        }

        public virtual void OnValueChecked(AttributeCECValue value)
        {
            Parent.OnGroupChanged();
        }

        public virtual void OnValueUnchecked(AttributeCECValue value)
        {
            Parent.OnGroupChanged();
        }

        /// <summary>
        /// The group's part of the total.
        /// </summary>
        public abstract int GetValue();

        /// <summary>
        /// Checks the values the total contains, without changing the total.
        /// </summary>
        public abstract void SetValue(int total);
    }

    /// <summary>
    /// Independent flags: any combination, the part is the sum of the checked values.
    /// </summary>
    public class FlagsAttributeCECValueGroup : BaseAttributeCECValueGroup
    {
        public FlagsAttributeCECValueGroup(AttributeDataGridCECViewModel parent, string name)
            : base(parent, name)
        {
        }

        public override int GetValue()
        {
            return Values.Where(x => x.IsChecked).Aggregate(0, (total, value) => total | value.Value);
        }

        public override void SetValue(int total)
        {
            foreach (var value in Values)
            {
                value.IsCheckedSuppressCalculation = value.Value != 0 && (total & value.Value) == value.Value;
            }
        }
    }

    /// <summary>
    /// Exclusive choices (group type "Single"): exactly one value applies, the one with the most
    /// bits contained in the total (a value of 0 applies when no other does).
    /// </summary>
    public class SingleAttributeCECValueGroup : BaseAttributeCECValueGroup
    {
        public SingleAttributeCECValueGroup(AttributeDataGridCECViewModel parent, string name)
            : base(parent, name)
        {
        }

        public override void OnValueChecked(AttributeCECValue value)
        {
            foreach (var other in Values.Where(x => x != value))
            {
                other.IsCheckedSuppressCalculation = false;
            }

            base.OnValueChecked(value);
        }

        public override int GetValue()
        {
            return Values.FirstOrDefault(x => x.IsChecked)?.Value ?? 0;
        }

        public override void SetValue(int total)
        {
            var match = Values.OrderByDescending(x => x.Value).FirstOrDefault(x => (total & Mask & x.Value) == x.Value);
            foreach (var value in Values)
            {
                value.IsCheckedSuppressCalculation = value == match;
            }
        }
    }
}
