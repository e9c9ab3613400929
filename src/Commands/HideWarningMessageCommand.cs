using System.Windows.Input;
using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Hides the too-many-values warning.
    /// </summary>
    public class HideWarningMessageCommand : ICommand
    {
        private PetViewModel viewModel;

        public event EventHandler? CanExecuteChanged;

        public HideWarningMessageCommand(PetViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter)
        {
            viewModel.ShowInfo = false;
        }
    }
}
