/*
 * The main menu page hands a view model its navigation stack and rv, then handles three buttons by
 * pushing the profile, new-pet and invite pages, and exposes methods to show or hide a loading
 * grid.
 */
using PetHealthManager.Pages;
using PetHealthManager.ViewModels;

namespace PetHealthManager
{

    public partial class MainPage : ContentPage
    {

        public MainPage()
        {
            // Named elements such as rv are assigned here, so this must run before the view model
            // is built.
            InitializeComponent();

            BindingContext = new MainMenuViewModel(Navigation, rv);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // This runs on every size change, such as a rotation, not just once.
            ad.LoadAd();

            base.OnSizeAllocated(width, height);
        }

        #region Events

        private void btn_profile_Clicked(object sender, EventArgs e)
        {
            btn_profile.IsEnabled = false;

            Navigation.PushAsync(new ProfilePage());

            btn_profile.IsEnabled = true;
        }

        private async void btn_newpet_Clicked(object sender, EventArgs e)
        {
            gr_indicator.IsVisible = true;
            btn_newpet.IsEnabled = false;

            // Awaiting keeps the indicator shown and the button disabled until the push completes.
            await Navigation.PushAsync(new AddPetPage());

            btn_newpet.IsEnabled = true;
            gr_indicator.IsVisible = false;
        }

        private void btn_invite_Clicked(object sender, EventArgs e)
        {
            btn_invite.IsEnabled = false;

            Navigation.PushAsync(new InviteUserPage());

            btn_invite.IsEnabled = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// This shows the same grid that the new-pet handler toggles.
        /// </summary>
        public void ShowLoading()
        {
            gr_indicator.IsVisible = true;
        }

        public void HideLoading()
        {
            gr_indicator.IsVisible = false;
        }

        #endregion

    }

}
