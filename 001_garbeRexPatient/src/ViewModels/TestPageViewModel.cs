/*
 * Empty view model whose OnNavigatedTo override does nothing at all.
 */
namespace garbeRex.Patient.ViewModels
{
    public class TestPageViewModel : ViewModelBase
    {
        #region Constructor

        public override void OnNavigatedTo()
        {

        }

        #endregion
    }
}
