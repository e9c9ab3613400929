/*
 * Exposes the signed-in user's name and email, read once from the stored "name" and "mail"
 * preferences when the view model is built, plus a creation date, each raising a change
 * notification through the base class.
 */
using System;

namespace PetHealthManager.ViewModels
{
    public class ProfileViewModel : ViewModelBase
    {
        private DateTime _created;
        private string _name = "";
        private string _email = "";

        public ProfileViewModel(INavigation navigation)
        : base(navigation)
        {
            // A missing key gives an empty string, which the setter's equality check treats as no
            // change, because the field already starts empty.
            Name = Preferences.Get("name", "");
            Email = Preferences.Get("mail", "");
        }

        //https://stackoverflow.com/questions/1315621/implementing-inotifypropertychanged-does-a-better-way-exist
        public string Name
        {
            get { return _name; }
            set
            {
                // Skipping equal values avoids needless notifications and binding refreshes.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
        }

        public DateTime Created
        {
            get { return _created; }
            set
            {
                if (_created != value)
                {
                    _created = value;
                    OnPropertyChanged(nameof(Created));
                }
            }
        }

    }
}
