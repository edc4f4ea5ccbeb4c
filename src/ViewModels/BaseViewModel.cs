/*
 * Base class for the view models. Each property keeps a backing field and goes through
 * SetProperty, which raises PropertyChanged with the caller's member name only when the value
 * really changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelteNor.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        string spinnerText = string.Empty;
        /// <summary>
        /// Shown under the busy indicator.
        /// </summary>
        public string SpinnerText
        {
            get { return spinnerText; }
            set { SetProperty(ref spinnerText, value); }
        }

        /// <summary>
        /// Returns whether the value changed, so callers can add side effects such as raising an
        /// event only on a real change. Equality uses the type's default comparer, so setting an
        /// equal value raises nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
