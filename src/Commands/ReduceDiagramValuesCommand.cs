/*
 * Command that ignores its parameter and forwards each execution to the pet view model's
 * ReduceDiagramValues; its base class keeps it always executable.
 */
using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Averages the diagram's points into fewer.
    /// </summary>
    public class ReduceDiagramValuesCommand : PetViewModelCommand
    {
        public ReduceDiagramValuesCommand(PetViewModel viewModel) : base(viewModel)
        {
        }

        public override void Execute(object? parameter)
        {
            viewModel.ReduceDiagramValues();
        }
    }
}
