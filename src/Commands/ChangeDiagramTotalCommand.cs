using System.Windows.Input;
using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Shows every weight in the diagram.
    /// </summary>
    public class ChangeDiagramTotalCommand : ICommand
    {
        private PetViewModel viewModel;

        public event EventHandler? CanExecuteChanged;

        public ChangeDiagramTotalCommand(PetViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter)
        {
            viewModel.UpdatePetWeightList(true);
        }
    }
}
