using GalaSoft.MvvmLight;

namespace VelvoTec.ViewModel
{
    /// <summary>
    /// Base of the app's view models: IsLoading while a call runs, and IsEnabled, its opposite,
    /// for the inputs.
    /// </summary>
    public class HomieViewModelBase : ViewModelBase
    {
        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsEnabled => !IsLoading;
    }
}
