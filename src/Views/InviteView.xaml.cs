/*
 * View for one invite bound to an Invites object. On each new binding context it compares Invited
 * with the stored "id" preference to tell a received invite from a sent one, sets the label to
 * match and shows accept only for received invites. Accept and decline call the server, then
 * reload the home view model found up the parent chain.
 */
using PetHealthManager.Classes;
using PetHealthManager.Resources;
using PetHealthManager.ViewModels;

namespace PetHealthManager.Views
{

    public partial class InviteView : ContentView
    {

        /// <summary>
        /// One invite of the home strip; the invited user may accept or decline it, the inviter
        /// may only withdraw it.
        /// </summary>
        public InviteView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is Invites invite)
            {
                // With no stored id the comparison is against an empty string, so the invite
                // counts as sent unless Invited is empty too.
                bool received = invite.Invited == Preferences.Get("id", "");
                l_invite.Text = received ? string.Format(AppRes.InviteFrom, invite.InviterName) : AppRes.YouInvited + " " + invite.InvitedName;
                btn_accept.IsVisible = received;
            }
        }

        #region Events

        private async void btn_accept_Clicked(object sender, EventArgs e)
        {
            if (BindingContext is Invites invite)
            {
                // The server's answer is not checked; the home data reload whatever it returns.
                await new EndpointHandler().AcceptInvite(invite.InviteId);
                ReloadHome();
            }
        }

        private async void btn_decline_Clicked(object sender, EventArgs e)
        {
            if (BindingContext is Invites invite)
            {
                await new EndpointHandler().DeclineInvite(invite.InviteId);
                ReloadHome();
            }
        }

        #endregion

        #region Methods

        private void ReloadHome()
        {
            Element element = this;
            // Walks up the parents until one whose BindingContext is a MainMenuViewModel; if none
            // is found, element ends as null and the reload is skipped.
            while (element != null && element.BindingContext is not MainMenuViewModel)
            {
                element = element.Parent;
            }
            (element?.BindingContext as MainMenuViewModel)?.GetDataPets();
        }

        #endregion

    }

}
