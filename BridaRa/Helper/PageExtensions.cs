using System;
using Common.Xamarin.Utils;
using BridaRa.Services;
using Xamarin.Forms;

namespace BridaRa.Helper
{
    public static class PageExtensions
    {
        /// <summary>
        /// Wires up the <see cref="BindingContextProperty"/> setting
        /// up the <see cref="Element.Appearing"/> and <see cref="Element.Disappearing"/>
        /// calls on the view model.
        /// </summary>
        /// <param name="page">The Xamarin forms page to wire up</param>
        /// <param name="viewModel">The view model to set to the binding context</param>
        public static void WireViewModel<T>(this Page page, T viewModel) where T : BaseViewModel
        {
            page.BindingContext = viewModel;

            // Call once per page: each call adds another pair of handlers, so the hooks would run
            // once per call.
            page.Appearing += (sender, args) => { viewModel.OnNavigatedTo(); };
            page.Disappearing += (sender, args) => { viewModel.OnNavigatedFrom(); };
        }

        /// <summary>
        /// Adds the add-device toolbar button only for admin users. Non-admins get no button. A
        /// failure while building or adding it shows the generic error popup instead of throwing.
        /// </summary>
        public static void TryCreateAddDevicesToolbarItem(this Page page, IAuthenticationService authenticationService, NavigationService navigationService)
        {
            if (!authenticationService.LoggedInUser.IsAdmin)
            {
                return;
            }

            try
            {
                var item = new ToolbarItem("Add", "ic_add.png", async () => { await navigationService.GoToAddDeviceAsync(); },
                    ToolbarItemOrder.Default)
                {
                    AutomationId = "Button_GoToAddDevice"
                };

                page.ToolbarItems.Add(item);
            }
            catch (Exception)
            {
                UserDialogsExtensions.ShowErrorPopup();
            }
        }
    }
}
