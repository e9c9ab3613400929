/*
 * Backs the main menu screen: it greets the user with the name kept in preferences and loads the
 * user's animals and invites into two bindable lists. Loading runs on a background task, and each
 * change to the lists or to the open page is posted back to the main thread. A result code of 0
 * refills the lists; 2 shows a token-expired alert, wipes preferences and returns to the login
 * page; any other code shows an error alert.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;
using PetHealthManager.Classes;
using PetHealthManager.Commands;
using PetHealthManager.Views;
using System.Threading.Tasks;
using System.Timers;
using Application = Microsoft.Maui.Controls.Application;
using PetHealthManager.Resources;
using Page = Microsoft.Maui.Controls.Page;

namespace PetHealthManager.ViewModels
{
    public class MainMenuViewModel : ViewModelBase
    {
        public RefreshMainPageCommand Refresh { get; set; }
        private ObservableCollection<Invites> invites = new ObservableCollection<Invites>();
        private ObservableCollection<AnimalClass> observable = new ObservableCollection<AnimalClass>();
        private string name = "";

        public MainMenuViewModel(INavigation navigation, Microsoft.Maui.Controls.RefreshView refreshView)
            : base(navigation)
        {
            // A missing key yields the empty default, so Name becomes AppRes.Hello followed by a
            // lone space.
            string storedName = Preferences.Get("name", "");
            Name = AppRes.Hello + " " + storedName;
            // GetDataPets returns at once because the fetch runs on a background task, so Refresh
            // is assigned before any data arrives.
            GetDataPets();
            Refresh = new RefreshMainPageCommand(refreshView, this);
        }

        public void GetDataPets()
        {
            // Fire-and-forget: the caller gets no task to await, and the lists keep their old
            // contents until the main-thread callbacks run.
            Task.Run(async () =>
            {
                EndpointHandler endpointHandler = new EndpointHandler();
                var total = await endpointHandler.GetTotalInformation();
                try
                {
                    // If total is null, this line throws inside the try, so the catch below shows
                    // the exception message in an alert.
                    if (total.result == 0)
                    {
                        MainThread.BeginInvokeOnMainThread(delegate
                        {
                            // Clearing and refilling the existing collections, rather than
                            // assigning new ones, keeps the instances the bindings already hold,
                            // and each Add raises its own collection change.
                            Observable.Clear();
                            Invites.Clear();
                            
                            if (total.infos.Animals != null)
                            {
                                foreach (AnimalClass animal in total.infos.Animals)
                                {
                                    animal.Update();
                                    Observable.Add(animal);
                                }
                            }

                            if (total.infos.Invites != null)
                            {
                                foreach (Invites invite in total.infos.Invites)
                                { 
                                    Invites.Add(invite);
                                }
                            }
                        });
                        return;
                    }

                    if (total.result == 2)
                    {
                        MainThread.BeginInvokeOnMainThread(async delegate
                        {
                            if (Application.Current != null && Application.Current.MainPage != null)
                            {
                                // The alert is awaited first, so preferences are cleared and the
                                // login page is shown only after the user dismisses it.
                                await Application.Current.MainPage.DisplayAlert("Could not load", "Token expired", "Ok");
                                // Removes every stored preference, including the name the
                                // constructor reads for the greeting.
                                Preferences.Clear();
                                Application.Current.MainPage = new Login();
                            }
                        });
                        return;
                    }

                    // Reached for any result code other than 0 or 2.
                    MainThread.BeginInvokeOnMainThread(async delegate
                    {
                        if (Application.Current != null && Application.Current.MainPage != null)
                        {
                            await Application.Current.MainPage.DisplayAlert("Could not load", "Error", "Ok");
                        }
                    });
                }
                catch (Exception ex)
                {
                    MainThread.BeginInvokeOnMainThread(async delegate
                    {
                        if (Application.Current != null && Application.Current.MainPage != null)
                        {
                            await Application.Current.MainPage.DisplayAlert("Could not load", ex.Message, "Ok");
                        }
                    });
                }
            });
        }


        public ObservableCollection<Invites> Invites
        {
            get { return invites; }
            set
            {
                invites = value;
                // Replacing the whole collection raises a change so bindings switch to the new
                // instance.
                OnPropertyChanged(nameof(Invites));
            }
        }
        public ObservableCollection<AnimalClass> Observable
        {
            get { return observable; }
            set
            {
                observable = value;
                OnPropertyChanged(nameof(Observable));
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // Raises the notification on every set, even when the value is unchanged.
                OnPropertyChanged("Name");
            }
        }
    }
}
