using System.Windows.Input;
using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Averages the diagram's points into fewer.
    /// </summary>
    public class ReduceDiagramValuesCommand : ICommand
    {
        private PetViewModel viewModel;

        public event EventHandler? CanExecuteChanged;

        public ReduceDiagramValuesCommand(PetViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter)
        {
            viewModel.ReduceDiagramValues();
        }
    }
}
