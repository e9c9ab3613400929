using PetHealthManager.Classes;
using PetHealthManager.Pages;

namespace PetHealthManager.Views
{

    public partial class SinglePetView : ContentView
    {

        /// <summary>
        /// One pet of the home strip; its BindingContext is the AnimalClass shown.
        /// </summary>
        public SinglePetView()
        {
            InitializeComponent();
        }

        #region Events

        private async void SinglePet_Tapped(object sender, TappedEventArgs e)
        {
            if (BindingContext is AnimalClass animal)
            {
                await Navigation.PushAsync(new AnimalPage(animal));
            }
        }

        #endregion

    }

}
