/*
 * Keeps a list of upgrade actions in step with the children of one composite script fragment. The
 * constructor scans the fragment's direct children and asks the subclass to turn each region into
 * an action. The Actions setter removes the old actions' fragments and splices the new ones in,
 * padded with newlines. The public factory methods hand the same fragment to the subclass
 * factories, so new scripts are created under it.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

public abstract class UpgradeActions : IUpgradeActions
{
    /// <summary>
    /// Tracked actions, in the order their regions appear among the fragment's children.
    /// </summary>
    private readonly List<IUpgradeAction> _upgradeActions;

    private readonly CompositeTextFragment _fragment;

    protected abstract IRemoveMsiUsingProductCodeScript
        NewRemoveMsiUsingProductCodeScript(CompositeTextFragment parentFragment);

    protected abstract IRemoveExeUsingCommandLineScript
        NewRemoveExeUsingCommandLineScript(CompositeTextFragment parentFragment);

    protected abstract IRemoveMsiUsingProductNameScript
        NewRemoveMsiUsingProductNameScript(CompositeTextFragment parentFragment);

    /// <summary>
    /// Regions for which the subclass returns false stay in the fragment but are not tracked as
    /// actions.
    /// </summary>
    protected abstract bool TryCreateUpgradeActionFromRegion(RegionFragment region, out IUpgradeAction upgradeAction);

    public UpgradeActions(CompositeTextFragment fragment)
    {
        _fragment = fragment;
        _upgradeActions = [];

        foreach (var child in _fragment.Children)
        {
            // Only direct children are checked, so regions nested deeper are never found.
            if (child is not RegionFragment region) continue;
            if (TryCreateUpgradeActionFromRegion(region, out var upgradeAction))
            {
                _upgradeActions.Add(upgradeAction);
            }
        }
    }

    public List<IUpgradeAction> Actions
    {
        // ReSharper disable once NotDisposedResource
        get => _upgradeActions.ToList();
        set
        {
            // Assigning an empty list when none exist leaves the layout untouched instead of
            // adding newlines each time.
            if (_upgradeActions.IsEmpty() && value.IsEmpty())
            {
                return;
            }

            // Only actions derived from BaseUpgradeAction expose a fragment, so only their
            // fragments are removed.
            foreach (var upgradeAction in _upgradeActions.OfType<BaseUpgradeAction>())
            {
                _fragment.Children.Remove(upgradeAction.Fragment);
            }

            if (value.IsNotEmpty())
            {
                var newChildren = new List<ITextFragment>();

                /*
                 * we'll insert after the last non-empty fragment
                 * or at the beginning of the fragment if none exists
                 */
                var lastChild = _fragment.Children
                    .Where(child => !string.IsNullOrWhiteSpace(child.Text))
                    .LastOrDefault(child => !ScriptUtils.IsInstallPhaseMarkerComment(child.Text));
                // Example: with children [A, blank, marker, B, blank], B at index 3 gives position
                // 4; if every non-blank child is a marker comment, the block goes at 0.
                var insertPosition = lastChild == null ? 0 : _fragment.Children.IndexOf(lastChild) + 1;

                /*
                 * clean up empty lines before the insert position
                 */
                ScriptUtils.CleanupEmptyLeadingLines(_fragment, insertPosition);

                // The block normally starts with two newlines, but only one when an install-phase
                // fragment has AddExtraNewLines off.
                if (_fragment is not InstallPhaseCompositeFragment || ((InstallPhaseCompositeFragment)_fragment).AddExtraNewLines)
                {
                    newChildren.Add(TextFragment.NewLine);
                }
                newChildren.Add(TextFragment.NewLine);
                for (var i = 0; i < value.Count; i++)
                {
                    // Every item must derive from BaseUpgradeAction, or this cast throws.
                    var baseUpgradeAction = (BaseUpgradeAction)value[i];
                    newChildren.Add(baseUpgradeAction.Fragment);
                    // Example: for actions A, B, C the block reads NL NL A NL NL B NL NL C NL NL,
                    // with extra newlines on.
                    if (i < value.Count - 1)
                    {
                        newChildren.Add(TextFragment.NewLine);
                        newChildren.Add(TextFragment.NewLine);
                    }
                }
                newChildren.Add(TextFragment.NewLine);
                if (_fragment is not InstallPhaseCompositeFragment || ((InstallPhaseCompositeFragment)_fragment).AddExtraNewLines)
                {
                    newChildren.Add(TextFragment.NewLine);
                }

                _fragment.Children.InsertRange(insertPosition, newChildren);
            }
            else
            {
                /*
                 * clean up empty lines at the beginning
                 */
                ScriptUtils.CleanupEmptyLeadingLines(_fragment, 0);

                // With no actions left, leading newlines stand in for the removed block.
                if (_fragment is not InstallPhaseCompositeFragment || ((InstallPhaseCompositeFragment)_fragment).AddExtraNewLines)
                {
                    _fragment.Children.InsertRange(0, [ TextFragment.NewLine, TextFragment.NewLine ]);
                }
                else
                {
                    _fragment.Children.Insert(0, TextFragment.NewLine);
                }
            }

            _upgradeActions.Clear();
            // Items are copied into the tracked list, so later changes to the caller's list are
            // not seen.
            _upgradeActions.AddRange(value);
        }
    }

    public IRemoveMsiUsingProductCodeScript NewRemoveMsiUsingProductCodeScript()
    {
        return NewRemoveMsiUsingProductCodeScript(_fragment);
    }

    public IRemoveExeUsingCommandLineScript NewRemoveExeUsingCommandLineScript()
    {
        return NewRemoveExeUsingCommandLineScript(_fragment);
    }

    public IRemoveMsiUsingProductNameScript NewRemoveMsiUsingProductNameScript()
    {
        return NewRemoveMsiUsingProductNameScript(_fragment);
    }
}
