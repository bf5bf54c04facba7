/*
 * Backs a page that shows the comment thread of one device alarm and lets the user add a comment
 * to it. The constructor stores the alarm and the services, wires the two commands and fills the
 * bindable properties from the alarm through LoadCommentsHistory, which DoRefresh reruns. PutToAPI
 * puts the new comment at the top of the shown list, copies that list onto the alarm's
 * CommentThread, sends the alarm through the data service and undoes both if sending throws. The
 * alarm object is shared state, and its CommentThread list is replaced on each save.
 */
using System;
using System.Collections.ObjectModel;
using Common.Xamarin.Device.Alarm;
using Common.Xamarin.Utils;
using BridaRa.Services;
using DeviceCloud.Domain;
using BridaRa.Helper;
using Acr.UserDialogs;
using Xamarin.Forms;
namespace BridaRa.ViewModels
{
    public partial class CommentsPageViewModel : BaseViewModel, IRefreshData
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IDataService _dataService;

        private readonly IUserDialogs _dialogService;
        private readonly NavigationService _navigationService;

        public Command CommentTextChanged
        {
            get;
        }

        public Command SaveComment
        {
            get;
        }

        private ObservableCollection<AlarmCommentThreadItemVm> _commentHistory;
        public ObservableCollection<AlarmCommentThreadItemVm> CommentHistory
        {
            get => _commentHistory;
            set => SetProperty(ref _commentHistory, value);
        }

        private bool _addButtonVisible;
        public bool AddButtonVisible
        {
            get => _addButtonVisible;
            set => SetProperty(ref _addButtonVisible, value);
        }


        private bool _tableVisible;
        public bool TableVisible
        {
            get => _tableVisible;
            set => SetProperty(ref _tableVisible, value);
        }

        private string _commentContent;
        public string CommentContent
        {
            get => _commentContent;
            set => SetProperty(ref _commentContent, value);
        }
        private string _alarmTitle;
        public string AlarmTitle
        {
            get => _alarmTitle;
            set => SetProperty(ref _alarmTitle, value);
        }

        private string _alarmDate;
        public string AlarmDate
        {
            get => _alarmDate;
            set => SetProperty(ref _alarmDate, value);
        }

        private bool _noCommentsVisible;
        public bool NoCommentsVisible
        {
            get => _noCommentsVisible;
            set => SetProperty(ref _noCommentsVisible, value);
        }

        /// <summary>
        /// Each read returns a new Command, and every one of them calls DoRefresh.
        /// </summary>
        public Command RefreshCommand => new Command(DoRefresh);

        public CommentsPageViewModel(DeviceAlarmViewModel deviceAlarm, IAuthenticationService authenticationService, NavigationService navigationService,
            IDataService dataService, IUserDialogs dialogService)
        {

            _deviceAlarm = deviceAlarm;

            _authenticationService = authenticationService;
            _navigationService = navigationService;

            _dataService = dataService;
            _dialogService = dialogService;

            SaveComment = new Command(PutToAPI);
            CommentTextChanged = new Command(UpdateAddCommentButtonVisibility);

            // This runs in the constructor, so the page opens with the alarm's current thread and
            // visibility flags already set.
            LoadCommentsHistory();

        }

        public void UpdateAddCommentButtonVisibility()
        {
            // Any non-empty text, even only spaces, shows the add button; PutToAPI rejects blank
            // text later.
            if (CommentContent.Length > 0)
            {
                AddButtonVisible = true;
            }
            else
            {
                AddButtonVisible = false;
            }
        }

        public async void PutToAPI()
        {
            try
            {


                // The bound CommentContent setter writes this backing field, so this is the text
                // typed in the entry; blank text gets an alert and nothing is added.
                if (string.IsNullOrWhiteSpace(_commentContent))
                {
                    _dialogService.Alert(StringResources.EmptyCommentError, StringResources.GeneralErrorTitle);
                    return;
                }

                //insert local comment into comment thread
                AlarmCommentThreadItemVm comment = new AlarmCommentThreadItemVm
                {
                    CreatedAt = DateTime.Now,
                    Author = _authenticationService.LoggedInUser.FullName,
                    Content = _commentContent
                };

                if (_deviceAlarm.CommentThread == null)
                {
                    _deviceAlarm.CommentThread = new System.Collections.Generic.List<AlarmCommentThreadItemVm>();
                }

                if (_commentHistory == null)
                {
                    _commentHistory = new ObservableCollection<AlarmCommentThreadItemVm>();
                }
                // Index 0 keeps the newest comment first: with two existing comments the list
                // becomes new, older, oldest.
                _commentHistory.Insert(0, comment);
                // The alarm gets a copy of the shown list, so the data sent to the service matches
                // what the page displays.
                _deviceAlarm.CommentThread = new System.Collections.Generic.List<AlarmCommentThreadItemVm>(_commentHistory);
                try
                {
                    // The loading dialog is disposed when the await completes or throws.
                    using (var progress = _dialogService.Loading())
                    {
                        await _dataService.UpdateDeviceAlarm(_deviceAlarm);
                    }
                }
                catch (Exception)
                {
                    // Not saved: the comment leaves the thread and its text stays in the entry.
                    _commentHistory.Remove(comment);
                    _deviceAlarm.CommentThread.Remove(comment);
                    // Rethrowing hands the error to the outer catch, which shows its message in an
                    // alert.
                    throw;
                }
                // The text is cleared once the comment is saved.
                CommentContent = "";
                // This rebuilds CommentHistory as a new collection from the alarm's thread, which
                // now holds the saved comment.
                DoRefresh();

            }
            catch (Exception ex)
            {
                _dialogService.Alert(ex.Message, StringResources.GeneralErrorTitle);
            }



        }

        private void LoadCommentsHistory()
        {

            // An exception while filling the properties is swallowed: properties set before the
            // failing step keep their new values and the rest keep their old ones.
            try
            {
                // A null thread gives a null collection, not an empty one; an empty but non-null
                // thread still shows the table and hides the no-comments text.
                CommentHistory = _deviceAlarm.CommentThread == null
                    ? null
                    : new ObservableCollection<AlarmCommentThreadItemVm>(_deviceAlarm.CommentThread);

                AlarmTitle = _deviceAlarm.AlarmState.GetName();

                // The month name and the AM/PM marker come from the current culture, and the hour
                // uses a 12-hour clock with no leading zero.
                AlarmDate = _deviceAlarm.Timestamp.ToString("MMMM dd - h:mm tt");

                // The table and the no-comments text are always set to opposite values.
                if (CommentHistory == null)
                {
                    TableVisible = false;
                    NoCommentsVisible = true;
                }
                else
                {
                    TableVisible = true;
                    NoCommentsVisible = false;
                }

            }
            catch (Exception)
            {
            }

        }

        private void DoRefresh()
        {

            LoadCommentsHistory();

        }
    }
}
