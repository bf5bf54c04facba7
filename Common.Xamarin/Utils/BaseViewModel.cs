namespace Common.Xamarin.Utils
{
    /// <summary>
    /// Base of the screen view models: title, busy state and the navigation hooks a page calls when
    /// it appears (OnNavigatedTo) and disappears (OnNavigatedFrom).
    /// </summary>
    public abstract class BaseViewModel : BindableBase
    {
        private string _title;
        private bool _isBusy;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (SetProperty(ref _isBusy, value))
                {
                    RaisePropertyChanged(nameof(IsNotBusy));
                }
            }
        }

        public bool IsNotBusy => !IsBusy;

        public virtual void OnNavigatedTo()
        {
        }

        public virtual void OnNavigatedFrom()
        {
        }
    }
}
