using PetHealthManager.Classes;
using PetHealthManager.Resources;

namespace PetHealthManager.Pages
{

    public partial class AddWeightPage : ContentPage
    {
        private string petId;
        private Action callback;

        /// <summary>
        /// Adds one weight entry to the pet; callback refreshes the pet page after saving.
        /// </summary>
        public AddWeightPage(string petId, string petName, Action callback)
        {
            InitializeComponent();
            this.petId = petId;
            this.callback = callback;
            Title = petName;
            tp_time.Time = DateTime.Now.TimeOfDay;
        }

        #region Events

        private async void btn_add_Clicked(object sender, EventArgs e)
        {
            // The weight is a whole number; anything else is refused before a request is made.
            if (!int.TryParse(ent_weight.Text, out int weight))
            {
                await DisplayAlert("Error", AppRes.Weight, "Ok");
                return;
            }
            btn_add.IsEnabled = false;

            DateTime time = (dp_date.Date ?? DateTime.Today).Date + (tp_time.Time ?? TimeSpan.Zero);
            EndpointHandler handler = new EndpointHandler();
            if (await handler.AddWeight(petId, time, weight))
            {
                callback();
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(AppRes.Weight, AppRes.ServerProblem, "Ok");
            }

            btn_add.IsEnabled = true;
        }

        #endregion

    }

}
