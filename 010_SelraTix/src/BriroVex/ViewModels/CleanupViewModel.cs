/*
 * Two commands each make sure a tree is stored on the shared context, building it behind a
 * progress dialog only when it is null. Each then opens a modal manager window over that tree's
 * roots. Because the tree stays on the context, later invocations reuse it and show no
 * initialization message. Tab selection does nothing here.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BriroVex.ViewModels
{
    public class CleanupViewModel : MrpNavigableViewModel
    {
        public CleanupViewModel()
        {
            // Each command wraps an async method, so opening the window waits for the worker to
            // finish.
            ManageCapturedFilesCommand = new AsyncCommandDelegate(ManageCapturedFiles);
            ManageCapturedRegistriesCommand = new AsyncCommandDelegate(ManageCapturedRegistries);
        }

        public ICommand ManageCapturedFilesCommand { get; }

        public ICommand ManageCapturedRegistriesCommand { get; }

        private async Task ManageCapturedFiles()
        {
            var worker = new WorkerWithProgressDialog();
            var context = DependencyManager.Find<MrpVmContext>();

            await worker.ExecuteAction(() =>
            {
                if (context.FileTree == null)
                {
                    worker.SetMessage("Initializing captured file manager...");
                    context.InitFileTree();
                }

            }, null);

            // This runs only after the worker's await, so it reads the FileTree that InitFileTree
            // set or that already existed.
            var viewModel = new CapturedFileManagerViewModel(context.FileTree.Roots);

            WindowManager.CreateWindow<CapturedFileManagerWindow>(viewModel);
            viewModel.ShowModalWindow();
        }

        private async Task ManageCapturedRegistries()
        {
            var worker = new WorkerWithProgressDialog();
            var context = DependencyManager.Find<MrpVmContext>();

            await worker.ExecuteAction(() =>
            {
                if (context.RegistryTree == null)
                {
                    worker.SetMessage("Initializing captured registry manager...");
                    context.InitRegistryTree();
                }

            }, null);

            // This follows the same order as the file path, but reads RegistryTree.
            var viewModel = new CapturedRegistryManagerViewModel(context.RegistryTree.Roots);

            WindowManager.CreateWindow<CapturedRegistryManagerWindow>(viewModel);
            viewModel.ShowModalWindow();
        }

        /// <summary>
        /// This completes at once whatever the value of leaving.
        /// </summary>
        public override async Task HandleTabItemSelected(bool leaving = false)
        {
            await Task.CompletedTask;
        }
    }
}
