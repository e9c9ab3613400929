/*
 * Sign-in and account-creation page. Both buttons send the typed mail and password through
 * EndpointHandler, and on success StoreSession writes token, id, name and mail into Preferences
 * and replaces the main page with the AppShell. The switch button swaps which of the two buttons
 * is visible, together with the name entry. Each request keeps its button disabled until it ends.
 */
using PetHealthManager.Classes;
using PetHealthManager.Resources;

namespace PetHealthManager.Views
{

    public partial class Login : ContentPage
    {

        /// <summary>
        /// Sign-in page; the switch button toggles to creating an account, which adds the name entry.
        /// </summary>
        public Login()
        {
            InitializeComponent();
        }

        #region Events

        private async void btn_login_Clicked(object sender, EventArgs e)
        {
            btn_login.IsEnabled = false;

            EndpointHandler handler = new EndpointHandler();
            // Null entries are sent as empty strings; whether they are accepted is left to the
            // server.
            var login = await handler.LoginToAccount(ent_mail.Text ?? "", ent_password.Text ?? "");
            if (login.success)
            {
                StoreSession(login.result.Id, login.result.Token, login.result.Name);
            }
            else
            {
                await DisplayAlert(AppRes.Login, AppRes.ServerProblem, "Ok");
            }

            btn_login.IsEnabled = true;
        }

        private async void btn_create_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ent_name.Text))
            {
                await DisplayAlert(AppRes.Create, AppRes.NameRequired, "Ok");
                return;
            }
            btn_create.IsEnabled = false;

            EndpointHandler handler = new EndpointHandler();
            var created = await handler.CreateAccount(ent_name.Text, ent_mail.Text ?? "", ent_password.Text ?? "");
            // An empty Id counts as failure, as CreateAccount may succeed with an empty result.
            if (created.success && created.result.Id.Length > 0)
            {
                StoreSession(created.result.Id, created.result.Token, created.result.Name);
            }
            else
            {
                await DisplayAlert(AppRes.Create, AppRes.ServerProblem, "Ok");
            }

            btn_create.IsEnabled = true;
        }

        private void btn_switch_Clicked(object sender, EventArgs e)
        {
            // The mode is read from the name entry's visibility: hidden means sign-in, so a tap
            // shows it and switches to creating an account, and the next tap switches back.
            bool create = !ent_name.IsVisible;
            ent_name.IsVisible = create;
            btn_create.IsVisible = create;
            btn_login.IsVisible = !create;
            btn_switch.Text = create ? AppRes.ToLogin : AppRes.ToCreate;
        }

        #endregion

        #region Methods

        private void StoreSession(string id, string token, string name)
        {
            // These keys are read elsewhere: InviteView compares the stored "id" with each invite,
            // and ProfilePage clears them all when the account is deleted.
            Preferences.Set("token", token);
            Preferences.Set("id", id);
            Preferences.Set("name", name);
            // The stored mail is the entry's text, not a value returned by the server.
            Preferences.Set("mail", ent_mail.Text ?? "");
            // Set last, so the shell starts with the session already stored.
            Application.Current.MainPage = new AppShell();
        }

        #endregion

    }

}
