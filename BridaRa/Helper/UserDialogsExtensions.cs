/*
 * Extension methods that build and show action sheets and alerts through Acr.UserDialogs for
 * picking a predecessor device, a location or a logging interval. Each option's action passes the
 * chosen item to the caller's callback, so the selection reaches the caller only through that
 * callback and never as a return value. The methods return as soon as the sheet is shown. A static
 * error popup uses the library's shared instance and needs no IUserDialogs argument.
 */
using System;
using Acr.UserDialogs;
using System.Collections.Generic;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Predecessor;
using Common.Xamarin.User.Location;

namespace BridaRa.Helper
{
    public static class UserDialogsExtensions
    {
        public static void DevicePredecessorActionSheet(
            this IUserDialogs userDialogs,
            ICollection<PredecessorViewModel> predecessors,
            Action<PredecessorViewModel> onSelected)
        {
            // Count is read before the try block, so a null collection throws to the caller
            // instead of reaching the error alert.
            if (predecessors.Count == 0)
            {
                // The alert task is not awaited, so the method returns at once and onSelected is
                // never called.
                userDialogs.AlertAsync("No compatible candidate found", "Warning", "OK");

                return;
            }

            try
            {
                var config = new ActionSheetConfig()
                {
                    Title = "Select a Candidate"
                };

                // "None" calls the callback with null, so callers must accept a null selection.
                config.Add("None", () => { onSelected(null); });

                foreach (var predecessor in predecessors)
                {
                    // Each loop iteration captures its own predecessor, so every option passes the
                    // item it was built from.
                    config.Add(predecessor.name, () => { onSelected(predecessor); });
                }

                config.SetCancel("Cancel");

                userDialogs.ActionSheet(config);
            }
            catch (Exception)
            {
                userDialogs.AlertAsync("An error has occured", "Error", "OK");
            }
        }

        public static void DeviceLocationActionSheet(
            this IUserDialogs userDialogs,
            ICollection<LocationViewModel> locations,
            Action<LocationViewModel> onSelected)
        {
            // There is no empty check or try block here, so an empty collection still shows a
            // sheet that has only Cancel.
            var config = new ActionSheetConfig()
            {
                Title = "Select a Location"
            };

            foreach (var location in locations)
            {
                config.Add(location.Name, () => { onSelected(location); });
            }

            config.SetCancel("Cancel");

            userDialogs.ActionSheet(config);
        }

        public static void LoggingIntervalActionSheet(
            this IUserDialogs userDialogs,
            Action<LoggingInterval> onSelected)
        {
            // The sheet always offers the same four intervals. Cancel has a null action, so
            // cancelling invokes nothing.
            var config = new ActionSheetConfig()
            {
                Title = "Select Logging Interval",
                Options =
{
                new ActionSheetOption("5 Min",       () => { onSelected(LoggingInterval.FiveMinutes); }),
                new ActionSheetOption("10 Min",      () => { onSelected(LoggingInterval.TenMinutes); }),
                new ActionSheetOption("15 Min",      () => { onSelected(LoggingInterval.FifteenMinutes); }),
                new ActionSheetOption("30 Min",      () => { onSelected(LoggingInterval.ThirtyMinutes); }),
                },
                Cancel = new ActionSheetOption("Cancel", null)
            };

            userDialogs.ActionSheet(config);
        }

        public static void ShowErrorPopup()
        {
            // Uses the static UserDialogs.Instance, so it needs no injected dialogs service. The
            // alert is not awaited.
            UserDialogs.Instance.AlertAsync("Opps an error occured");
        }
    }
}
