/*
 * Extension methods on the WPF UI content dialog service. One shows any content in a simple
 * Save/Cancel dialog and returns the button result. The other shows the license activation dialog,
 * which it takes from the default service container.
 */
namespace SelraTix.Toolbox.ViewModels
{
    using CommunityToolkit.Mvvm.DependencyInjection;
    using SelraTix.Toolbox.Views.Dialogs;
    using System.Threading.Tasks;
    using Wpf.Ui;
    using Wpf.Ui.Controls;

    internal static class ContentDialogServiceExtensions
    {

        public static async Task<ContentDialogResult> ShowEditContentDialogAsync(this IContentDialogService contentDialogService, string title, object content)
        {
            SimpleContentDialogCreateOptions dialogCreateOptions = new()
            {
                Title = title,
                Content = content,
                PrimaryButtonText = "Save",
                CloseButtonText = "Cancel"
            };
            // The awaited result reports which button closed the dialog, so Primary means Save and
            // the close button means Cancel.
            return await contentDialogService.ShowSimpleDialogAsync(dialogCreateOptions);
        }

        public static async Task ShowActivateLicenseDialogAsync(this IContentDialogService contentDialogService)
        {
            // ActivateLicenseDialog must be registered in Ioc.Default before this runs; the
            // null-forgiving operator assumes the lookup succeeds.
            ActivateLicenseDialog dialog = Ioc.Default.GetService<ActivateLicenseDialog>()!;
            await dialog.ShowAsync();
        }

    }
}
