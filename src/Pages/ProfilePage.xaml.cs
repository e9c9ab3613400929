/*
 * Profile page whose data come from a ProfileViewModel built with the page's Navigation; deleting
 * the account asks for confirmation, calls the server, and on success clears every stored
 * preference and returns to sign-in.
 */
using PetHealthManager.Classes;
using PetHealthManager.Resources;
using PetHealthManager.ViewModels;
using PetHealthManager.Views;

namespace PetHealthManager.Pages
{

    public partial class ProfilePage : ContentPage
    {

        /// <summary>
        /// The signed-in user's name and mail, and the deletion of the whole profile.
        /// </summary>
        public ProfilePage()
        {
            InitializeComponent();
            BindingContext = new ProfileViewModel(Navigation);
        }

        #region Events

        private async void btn_deleteProfile_Clicked(object sender, EventArgs e)
        {
            // The name in the question comes from the view model, or is empty if the binding
            // context is not one.
            string name = (BindingContext as ProfileViewModel)?.Name ?? "";
            if (!await DisplayAlert(AppRes.Deleteprofile, string.Format(AppRes.ConfirmDelete, name), AppRes.Confirm, "Cancel"))
            {
                return;
            }

            EndpointHandler handler = new EndpointHandler();
            if (await handler.DeleteAccount())
            {
                // Clearing all preferences drops the stored token and id, so the new Login page
                // starts without a session.
                Preferences.Clear();
                Application.Current.MainPage = new Login();
            }
            else
            {
                await DisplayAlert(AppRes.Deleteprofile, AppRes.ServerProblem, "Ok");
            }
        }

        #endregion

    }

}
