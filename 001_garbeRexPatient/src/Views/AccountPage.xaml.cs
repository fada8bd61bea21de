using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using garbeRex.Patient.Common;
using garbeRex.Patient.ViewModels;
using garbeRex.Patient.Managers;
using garbeRex.Patient.Business;
using garbeRex.Patient.Business.Models;
using Plugin.Media.Abstractions;
using garbeRex.Patient.Business.Models.Request;
using Newtonsoft.Json;
using garbeRex.Patient.Business.Localization;
using garbeRex.Patient.ContentViews.Account;
using Plugin.Media.Abstractions.Forms.Sample;
using garbeRex.Shared.Commands;
using garbeRex.Patient.Interface;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using garbeRex.Shared.Model.Entities;
using garbeRex.Shared.Model.Dto;

namespace garbeRex.Patient.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountPage : ContentPage
    {
        AccountPageViewModel _accountVm;

        public AccountPage()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Chaining to the parameterless constructor means this overload also builds the XAML tree
        /// and creates a fresh view model.
        /// </summary>
        public AccountPage(Account account) : this()
        {          
           
        }

        void Init()
        {
            // The same view model instance is stored in the field and set as the binding context,
            // so code on this page and the XAML bindings act on one shared object.
            BindingContext = _accountVm = new AccountPageViewModel();
        }
    }
}
