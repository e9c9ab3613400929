/*
 * Page that checks a new pet's form and sends it through EndpointHandler.CreatePet, closing itself
 * on success and alerting with a server problem on failure.
 */
using PetHealthManager.Classes;
using PetHealthManager.Resources;

namespace PetHealthManager.Pages
{

    public partial class AddPetPage : ContentPage
    {

        /// <summary>
        /// Form for a new pet; name and species are required before anything is sent.
        /// </summary>
        public AddPetPage()
        {
            InitializeComponent();
        }

        #region Events

        /// <summary>
        /// Name and species are checked before the button is disabled, so a refused form never
        /// leaves the button disabled.
        /// </summary>
        private async void btn_add_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ent_name.Text))
            {
                await DisplayAlert(AppRes.AddPet, AppRes.NameRequired, "Ok");
                return;
            }
            if (string.IsNullOrWhiteSpace(ent_species.Text))
            {
                await DisplayAlert(AppRes.AddPet, AppRes.SpeciesRequired, "Ok");
                return;
            }
            // Disabled until the request ends, so a second tap cannot create the pet twice.
            btn_add.IsEnabled = false;

            EndpointHandler handler = new EndpointHandler();
            // Unset fields fall back: no birthdate gives today, no tag an empty string and no
            // chosen gender "f".
            bool created = await handler.CreatePet(ent_name.Text, ent_species.Text, dp_birthdate.Date ?? DateTime.Today, ent_tag.Text ?? "", pk_gender.SelectedItem as string ?? "f");
            if (created)
            {
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(AppRes.AddPet, AppRes.ServerProblem, "Ok");
            }

            btn_add.IsEnabled = true;
        }

        #endregion

    }

}
