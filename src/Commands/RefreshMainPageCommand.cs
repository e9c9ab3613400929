/*
 * Pull-to-refresh command that holds both the refresh view and the home view model; it asks the
 * view model to reload pets and invites, then clears IsRefreshing so the spinner stops.
 */
using System.Windows.Input;
using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Pull to refresh: reloads pets and invites and ends the spinner.
    /// </summary>
    public class RefreshMainPageCommand : ICommand
    {
        private RefreshView refreshView;
        private MainMenuViewModel viewModel;

        public event EventHandler? CanExecuteChanged;

        public RefreshMainPageCommand(RefreshView refreshView, MainMenuViewModel viewModel)
        {
            this.refreshView = refreshView;
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Always true, and CanExecuteChanged is never raised, so the refresh view never disables
        /// the pull.
        /// </summary>
        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter)
        {
            viewModel.GetDataPets();
            refreshView.IsRefreshing = false;
        }
    }
}
