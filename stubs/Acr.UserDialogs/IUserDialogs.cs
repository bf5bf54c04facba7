// Stand-in for Acr.UserDialogs (not served here): the dialog calls BridaRa makes, shown on the console.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void Alert(string message, string title = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        void ActionSheet(ActionSheetConfig config);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        /// <summary>
        /// Returns a plain IDisposable here; Acr.UserDialogs returns an IProgressDialog, which is
        /// also disposable.
        /// </summary>
        IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, bool showMask = false);
        void Toast(string message);
        void Prompt(PromptConfig config);
    }
}
