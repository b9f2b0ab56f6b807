/*
 * Typed layer over the base view model: it constrains the wrapped action to T and hides
 * PSADTUpgradeAction with a cast, so subclasses reach their action's own members directly.
 */
using SelraTix.AppDeployToolkit;
using SelraTix.WinUI.Commons.Dialogs;



namespace MasterWrapper.UI.Upgrade;

abstract class BaseUpgradeActionViewModel<T> : BaseUpgradeActionViewModel
    where T : IUpgradeAction
{
    public BaseUpgradeActionViewModel(
        UpgradeViewModel upgradeActions,
        IDialogManager dialogManager,
        T psadtUpgradeAction) : base(upgradeActions, dialogManager, psadtUpgradeAction)
    {
    }

    protected BaseUpgradeActionViewModel(BaseUpgradeActionViewModel<T> self) : base(self)
    {
    }

    public new T PSADTUpgradeAction => (T)base.PSADTUpgradeAction;
}
