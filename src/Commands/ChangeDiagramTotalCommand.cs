/*
 * Command that makes the pet view model rebuild its weight diagram with the argument true; its
 * counterpart ChangeDiagramLastCommand passes false.
 */
using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Shows every weight in the diagram.
    /// </summary>
    public class ChangeDiagramTotalCommand : PetViewModelCommand
    {
        public ChangeDiagramTotalCommand(PetViewModel viewModel) : base(viewModel)
        {
        }

        public override void Execute(object? parameter)
        {
            viewModel.UpdatePetWeightList(true);
        }
    }
}
