/*
 * Page that sends the typed mail address to EndpointHandler.InviteUser, closing itself on success
 * and alerting with a server problem on failure.
 */
using PetHealthManager.Classes;
using PetHealthManager.Resources;

namespace PetHealthManager.Pages
{

    public partial class InviteUserPage : ContentPage
    {

        /// <summary>
        /// Invites another user by mail to share this user's pets.
        /// </summary>
        public InviteUserPage()
        {
            InitializeComponent();
        }

        #region Events

        private async void btn_invite_Clicked(object sender, EventArgs e)
        {
            // Disabled while the request runs so one tap sends one invite; the mail is not checked
            // here, and an empty entry is sent as an empty string.
            btn_invite.IsEnabled = false;

            EndpointHandler handler = new EndpointHandler();
            if (await handler.InviteUser(ent_mail.Text ?? ""))
            {
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(AppRes.InviteUser, AppRes.ServerProblem, "Ok");
            }

            btn_invite.IsEnabled = true;
        }

        #endregion

    }

}
