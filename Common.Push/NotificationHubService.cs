/*
 * Keeps a push registration in step with the device handle and logged-in user: each change stores
 * the new value, then rebuilds the registration on a background task by calling the subclass's
 * Unregister and then Register. The semaphore holds later updates until the current rebuild
 * releases it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Push
{
    public abstract class NotificationHubService
    {
        protected abstract void Register(object registerHandle, string[] tags);
        protected abstract void Unregister();

        private readonly SemaphoreSlim _updateRegistrationSemaphore = new SemaphoreSlim(1);
        private long? _userId;
        protected object RegisterHandle { private get; set; }

        public async Task UpdateToken(object token)
        {
            RegisterHandle = token;
            await UpdateRegistrationAsync();
        }

        public async Task UpdateLoggedInUser(long? userId)
        {
            _userId = userId;
            await UpdateRegistrationAsync();
        }

        private async Task UpdateRegistrationAsync()
        {
            _updateRegistrationSemaphore.Wait();
            await Task.Run(() =>
            {
                try
                {
                    //remove current
                    try
                    {
                        // A failure while removing the old registration is ignored, so the new one
                        // is still attempted.
                        Unregister();
                    }
                    catch (Exception)
                    {
                    }

                    // Registration needs both a user id and a handle, so a null user id (logged
                    // out) leaves nothing registered.
                    if (_userId.HasValue && RegisterHandle != null)
                    {
                        var tags = new[] {_userId.ToString()};
                        //insert new
                        Register(RegisterHandle, tags);
                    }
                }
                catch (Exception)
                {
                }

                _updateRegistrationSemaphore.Release();
            });
        }
    }
}
