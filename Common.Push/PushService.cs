/*
 * Base class for a platform push service that holds the hub service passed to its constructor,
 * plus a settable static Current instance.
 */
namespace Common.Push
{
    public abstract class PushService
    {
        public static PushService Current { get; set; }

        public NotificationHubService NotificationHubService { get; }

        protected PushService(NotificationHubService notificationHubService)
        {
            NotificationHubService = notificationHubService;
        }
    }
}
