/*
 * Chooses the startup page from saved preferences: Login when the stored token or id is missing or
 * empty, otherwise AppShell.
 */
using CommunityToolkit.Maui;
using PetHealthManager.Views;

namespace PetHealthManager
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so any page can read or set the selected pet; it starts empty.
        /// </summary>
        public static string SelectedPet = "";

        public App()
        {
            InitializeComponent();
            Check();
           
        }

        public void Check()
        {
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");
            // Preferences.Get returns the empty default for an absent key, so both checks catch
            // missing values.
            if (token.Length == 0 || id.Length == 0)
            {
                MainPage = new Login();
            }
            else
            {
                MainPage = new AppShell();
            }
        }
    }
}
