using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Shows the newest weights in the diagram.
    /// </summary>
    public class ChangeDiagramLastCommand : PetViewModelCommand
    {
        public ChangeDiagramLastCommand(PetViewModel viewModel) : base(viewModel)
        {
        }

        public override void Execute(object? parameter)
        {
            viewModel.UpdatePetWeightList(false);
        }
    }
}
