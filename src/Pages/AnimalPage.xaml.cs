/*
 * Shows one animal's page, with tab buttons that switch which content group is visible. A
 * PetViewModel built from the animal's id is the shared binding context that every handler reads.
 * The weight tab reloads weights through the view model, and adding a weight opens AddWeightPage
 * with UpdateWeightList as the callback. Swipe and pet deletions go through EndpointHandler.
 */
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;
using PetHealthManager.ViewModels;
using PetHealthManager.Views;
using Microsoft.Maui.Controls.Shapes;
using PetHealthManager.Classes;
using System;

namespace PetHealthManager.Pages;

public partial class AnimalPage : ContentPage
{
	public AnimalPage(AnimalClass animal)
	{
		InitializeComponent();
		// The view model gets the page's Navigation and the animal's id.
		BindingContext = new PetViewModel(Navigation, animal.Id, dl);
		Title = animal.Name;

    }

	/// <summary>
	/// Dims all three tab buttons with the translucent shade, marks the pressed one solid and hides
	/// every group. Each tab handler must call this before showing its own group, or that group
	/// would be hidden again.
	/// </summary>
	private void ResetColors(Button sender)
	{
		btn_home.BackgroundColor = Color.FromArgb("#5503321b");
		btn_weight.BackgroundColor = Color.FromArgb("#5503321b");
		btn_other.BackgroundColor = Color.FromArgb("#5503321b");
		sender.BackgroundColor = Color.FromArgb("#03321b");

		gr_home.IsVisible = false;
		gr_weight.IsVisible = false;
		gr_other.IsVisible = false;
	}

	private void btn_home_Clicked(object sender, EventArgs e)
	{
		ResetColors(sender as Button);
		gr_home.IsVisible = true;
	}

	private void btn_weight_Clicked(object sender, EventArgs e)
	{
		ResetColors(sender as Button);
		// The weight list is filled on the first visit to this tab; saving an entry reloads it.
		if (this.BindingContext is PetViewModel petview)
		{
			petview.UpdateList();
		}
		gr_weight.IsVisible = true;
	}

	private void btn_vet_Clicked(object sender, EventArgs e)
	{
		ResetColors(sender as Button);
	}

	private void btn_addweight_Clicked(object sender, EventArgs e)
	{
		if(BindingContext is PetViewModel petview)
		{
			Navigation.PushAsync(new AddWeightPage(petview.Pet.Details.Id, petview.Pet.Details.Name, UpdateWeightList));
        }
    }
	/// <summary>
	/// Clears Weights before UpdatePetWeightList refills it.
	/// </summary>
	public void UpdateWeightList()
	{
		if (this.BindingContext is PetViewModel petview)
		{
			petview.Weights.Clear();
			petview.UpdatePetWeightList(false);
		}
	}

	private async void si_deleteWeight_Invoked(object sender, EventArgs e)
	{
		if (BindingContext is PetViewModel petview && (sender as SwipeItem)?.BindingContext is WeightConverted weight)
		{
			EndpointHandler endpoint = new EndpointHandler();
			// The row leaves the local list only when the server delete reports success.
			if (await endpoint.DeleteWeight(petview.Pet.Details.Id, weight.Id))
			{
				petview.Weights.Remove(weight);
			}
		}
	}
	/// <summary>
	/// Uses the same highlight scheme for the two diagram buttons but toggles no groups.
	/// </summary>
	private void ResetDiagramColor(Button btn)
	{
		btn_last.BackgroundColor = Color.FromArgb("#5503321b");
		btn_total.BackgroundColor = Color.FromArgb("#5503321b");
		btn.BackgroundColor = Color.FromArgb("#03321b");
	}

    private void btn_last_Clicked(object sender, EventArgs e)
    {
        ResetDiagramColor(sender as Button);
    }

    private void btn_total_Clicked(object sender, EventArgs e)
    {
        ResetDiagramColor(sender as Button);
    }
    private void btn_other_Clicked(object sender, EventArgs e)
    {
        ResetColors(sender as Button);
		gr_other.IsVisible = true;
    }

    private void btn_deletePet_Clicked(object sender, EventArgs e)
    {
        // Swaps the delete button for the confirmation panel.
        btn_deletePet.IsVisible = false;
        sl_delete.IsVisible = true;
    }

    private void btn_confirmDelete_Clicked(object sender, EventArgs e)
    {
		// Deletion runs only if the typed text matches the label exactly, using C#'s
		// case-sensitive string equality.
		if(ent_confirm.Text == l_text.Text)
		{
            if (this.BindingContext is PetViewModel petview)
            {
				EndpointHandler endpoint = new EndpointHandler();
                endpoint.DeletePet(petview.Pet.Details.Id);
            }
        }
    }
}
