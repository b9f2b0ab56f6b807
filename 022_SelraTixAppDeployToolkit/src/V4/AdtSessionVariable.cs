/*
 * Binds one "name = value" assignment inside a parsed $adtSession hashtable to a typed property.
 * The constructor finds the assignment's fragments once with a line-anchored regex. RawValue reads
 * the text after the first '=', and setting it replaces, appends or removes those fragments in the
 * hashtable's child list. Subclasses implement Value by converting to and from RawValue.
 */
using System.Text.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4
{
    /// <summary>
    /// Represents a variable stored inside the ADT session hashtable
    /// (<c>$adtSession</c>), located by a regular expression matching its text.
    /// </summary>
    /// <typeparam name="T">The type the raw value is exposed as.</typeparam>
    public abstract class AdtSessionVariable<T>
    {
        private readonly HashTable _adtSession;
        private readonly string _variableName;
        private readonly bool _optional;
        private readonly string _defaultValue;
        private readonly Regex _matcher;
        /// <summary>
        /// Null when the assignment is absent from the hashtable. Reads then return the default
        /// text, and the setter appends a new assignment instead of replacing one.
        /// </summary>
        private AdtSessionVariableFragment? _fragment;

        protected AdtSessionVariable(HashTable adtSession, string variableName, bool optional, string defaultValue)
        {
            _adtSession = adtSession;
            _variableName = variableName;
            _optional = optional;
            _defaultValue = defaultValue;
            // Matches text that starts with optional whitespace, then the name, optional
            // whitespace and '=', such as "    AppName = " for AppName. The name is inserted into
            // the pattern as written.
            _matcher = new Regex(@"^\s*" + variableName + @"\s*=");
            _fragment = Match(_adtSession, _matcher);
        }

        /// <summary>
        /// Gets or sets the value of the variable.
        /// </summary>
        public abstract T Value { get; set; }

        /// <summary>
        /// Gets or sets the raw, unparsed right-hand-side of the assignment,
        /// e.g. <c>"$true"</c> or <c>"'quoted value'"</c>.
        /// </summary>
        public string RawValue {
            get {
                if (_fragment == null) return _defaultValue;
                // Splitting into at most two parts keeps values that contain '=' intact: "AppName
                // = 'a=b'" gives "'a=b'".
                string[] parts = _fragment.Text.Split('=', 2, StringSplitOptions.TrimEntries);
                if (parts.Length > 1) return parts[1];
                return _defaultValue;
            }
            set {
                if (Equals(RawValue, value)) return;
                // _fragment is non-null here. If it were null, RawValue would already equal the
                // default and the early return above would have fired, so removal only runs on an
                // existing assignment.
                if (Equals(value, _defaultValue) && _optional) {
                    // Remove the whole thing including new-line fragment.
                    int index = AdtSession.Children.IndexOf(_fragment!.Children.First());
                    AdtSession.Children.RemoveRange(index, _fragment.Children.Count);
                    if (AdtSession.Children[index] is TextFragment nextFragment && nextFragment.Text == TextFragment.NewLine.Text) {
                        AdtSession.Children.RemoveAt(index);
                    }
                    _fragment = null;
                    return;
                }
                string variableText = ScriptUtils.CalculatePadding(AdtSession.Depth)
                    + _variableName + " = " + value;
                RootFragment fileFragment = Ps1FileFragmentBuilder.Default.Build(variableText);
                if (_fragment != null) {
                    int index = AdtSession.Children.IndexOf(_fragment.Children.First());
                    AdtSession.Children.RemoveRange(index, _fragment.Children.Count);
                    AdtSession.Children.InsertRange(index, fileFragment.Children);
                } else {
                    // A new assignment is inserted before the last child, the closing brace,
                    // followed by a newline. For a table built from "@{" and "}", Count - 1 is 1,
                    // so it lands between them.
                    AdtSession.Children.InsertRange(AdtSession.Children.Count - 1, [.. fileFragment.Children, TextFragment.NewLine]);
                }
                // The fragment is rebuilt from the newly inserted children so the next read or
                // write targets the new text.
                _fragment = new AdtSessionVariableFragment(AdtSession.Depth);
                _fragment.Children.AddRange(fileFragment.Children);
            }
        }

        protected HashTable AdtSession => _adtSession;

        protected string VariableName => _variableName;

        /// <summary>
        /// Locates the set of text fragments making up the variable inside the session hashtable.
        /// </summary>
        private static AdtSessionVariableFragment? Match(HashTable adtSession, Regex matcher)
        {
            AdtSessionVariableFragment? variableFragment = null;
            foreach (ITextFragment item in adtSession.Children) {
                if (variableFragment == null) {
                    if (item is TextFragment textFragment
                        && textFragment.Text.IsNotEmpty()
                        && textFragment.Text != TextFragment.NewLine.Text
                        && matcher.IsMatch(textFragment.Text)) {
                        variableFragment = new AdtSessionVariableFragment(adtSession.Depth);
                        variableFragment.Children.Add(item);
                    }
                } else {
                    // An assignment runs from its matching text up to the next newline or comment.
                    // Those end markers are not included, which is why removal deletes the
                    // following newline separately.
                    if (item is TextFragment && item.Text == TextFragment.NewLine.Text) break;
                    if (item is CommentFragment) break;
                    variableFragment.Children.Add(item);
                }
            }
            return variableFragment;
        }
    }
}
