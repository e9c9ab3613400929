using System.Windows.Input;
using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Base of the pet page's commands: always executable, each runs one action on the view model.
    /// </summary>
    public abstract class PetViewModelCommand : ICommand
    {
        protected PetViewModel viewModel;

        public event EventHandler? CanExecuteChanged;

        protected PetViewModelCommand(PetViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object? parameter) => true;

        public abstract void Execute(object? parameter);
    }
}
