/*
 * Base class for view models. It supplies empty navigation lifecycle hooks for subclasses to
 * override, property-change notification, a shared back command, and a connectivity check that
 * warns the user. Navigation goes through the current Shell's stack.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using garbeRex.Shared.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace garbeRex.Patient.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region Public Methods

        public virtual void OnNavigatedFrom()
        {
        }

        public virtual void OnNavigatedTo()
        {
        }

        public virtual void OnNavigatedTo(NavigationParameters parameters)
        {
        }        

        public virtual void OnDisposed()
        {
        }

        public virtual Task OnNavigatedToAsync()
        {
            return Task.CompletedTask;
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so property setters can call this
        /// without arguments.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Command

        TapCommand _navigateBackCommand;
        public TapCommand NavigateBackCommand
        {
            get
            {
                // The command is created on first read and then reused, so bindings always see the
                // same instance.
                return _navigateBackCommand
                    ?? (_navigateBackCommand = new TapCommand(async () =>
                    {
                        await NavigateBackAsync();
                    }, 1000));
            }
        }

        #endregion

        #region Protected methods
        /// <summary>
        /// Pops without animation; subclasses can override this to change where back leads.
        /// </summary>
        protected virtual Task NavigateBackAsync() => Shell.Current.Navigation.PopAsync(false);

        protected async Task<bool> CheckNetworkConnection()
        {
            var networkAccess = Connectivity.NetworkAccess;

            // Only full internet access passes. Any other state, such as constrained or local-only
            // access, shows the alert and returns false once the user closes it.
            if (networkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.NoInternetConnection, TextResource.Close);
                return false;
            }

            return true;
        }

        #endregion Protected methods
    }
}
