using System.Windows.Input;
using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Shows the newest weights in the diagram.
    /// </summary>
    public class ChangeDiagramLastCommand : ICommand
    {
        private PetViewModel viewModel;

        public event EventHandler? CanExecuteChanged;

        public ChangeDiagramLastCommand(PetViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter)
        {
            viewModel.UpdatePetWeightList(false);
        }
    }
}
