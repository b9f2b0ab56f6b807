/*
 * Holds one checkable value for a value group and shows it as the number followed by its
 * description, so value 4 with description Foo reads 4 Foo. Setting IsChecked reports the change
 * to the parent group. Setting IsCheckedSuppressCalculation changes the same flag without calling
 * the parent.
 */
using SelraTix.Presentation;


namespace SelraTix.ViewModels {
    public class AttributeCECValue : NotifyPropertyChangedSupport {
        private bool isChecked;
        private string displayValue;

        public AttributeCECValue(BaseAttributeCECValueGroup parent, int value, string description) {
            Parent = parent;
            Value = value;
            Description = description;
            DisplayValue= $"{value} {description}";
            isChecked = false;
        }

        public BaseAttributeCECValueGroup Parent { get; private set; }
        public int Value { get; private set; }
        public string Description { get; private set; }

        public string DisplayValue {
            get {
                return displayValue;
            }
            set {
                displayValue = value;
                OnPropertyChanged("DisplayValue");
            }
        }

        public bool IsChecked {
            get {
                return isChecked;
            }
            // The parent is called on every assignment, even when the value does not change, and
            // before the change notification is raised.
            set {
                isChecked = value;
                if (isChecked) {
                    Parent.OnValueChecked(this);
                }
                else {
                    Parent.OnValueUnchecked(this);
                }
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsCheckedSuppressCalculation {
            get {
                return isChecked;
            }
            // Raises the IsChecked notification so bindings on IsChecked still update, but skips
            // OnValueChecked and OnValueUnchecked.
            set {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public bool AddSeperatorAfter { get; set; } = false;
    }
}
