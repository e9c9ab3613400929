/*
 * Gives view models a property change event and keeps the navigation object passed in at
 * construction.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PetHealthManager.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public INavigation Navigation { get; set; }

        public ViewModelBase(INavigation navigation)
        {
            Navigation = navigation;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
