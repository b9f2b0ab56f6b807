/*
 * Pairs a session state with an optional validation type to form a lookup key for cell background
 * names, and compares keys by value.
 */
using SelraTix.Database.Validation;
using SelraTix.Models;
using System.Windows.Controls;

namespace SelraTix.Converters
{
    public class BackgroundKey
    {
        private BackgroundKey(SessionStateEnum state, ICEValidationType? validationType = null)
        {
            State = state;
            ValidationType = validationType;
        }

        public static BackgroundKey Create(SessionStateEnum state, ICEValidationType? validationType = null)
        {
            return new BackgroundKey(state, validationType);
        }

        public override bool Equals(object obj)
        {
            BackgroundKey key = obj as BackgroundKey;
            if (key is null)
            {
                return false;
            }
            else
            {
                // Two keys match only when both State and ValidationType match, so a key with no
                // validation type never equals one with a warning or an error.
                return State == key.State && ValidationType == key.ValidationType;
            }
        }

        public override int GetHashCode()
        {
            // A missing validation type contributes 0, so such a key hashes to the state's hash
            // alone.
            return State.GetHashCode() ^ (ValidationType.HasValue ? ValidationType.GetHashCode() : 0);
        }

        public SessionStateEnum State { get; private set; }
        public ICEValidationType? ValidationType { get; private set; }
    }
}
