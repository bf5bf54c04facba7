/*
 * A contract for signing in: it gets a token from a username and password, exposes the logged-in
 * user, refreshes that user and requests a password reset.
 */
using Common.DeviceCloud.APIClient.Models;
using Common.Xamarin.User;
using System.Threading.Tasks;

namespace BridaRa.Services
{

    public interface IAuthenticationService
    {
        TokenVm Token { get; set; }
        UserViewModel LoggedInUser { get;}
        Task<bool> GetLoginTokenAsync(string username, string password);
        void RequestPasswordReset(string email);
        Task UpdateLoggedInUserAsync();
    }
}
