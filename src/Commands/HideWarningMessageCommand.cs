/*
 * Command that clears the pet view model's ShowInfo flag; it only ever sets false, so running it
 * again changes nothing.
 */
using PetHealthManager.ViewModels;

namespace PetHealthManager.Commands
{
    /// <summary>
    /// Hides the too-many-values warning.
    /// </summary>
    public class HideWarningMessageCommand : PetViewModelCommand
    {
        public HideWarningMessageCommand(PetViewModel viewModel) : base(viewModel)
        {
        }

        public override void Execute(object? parameter)
        {
            viewModel.ShowInfo = false;
        }
    }
}
