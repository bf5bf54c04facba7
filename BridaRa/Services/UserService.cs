/*
 * Wraps the data API's user calls for view models. Each call reads the current access token from
 * the authentication service and converts network models to view models and back. The method gets
 * a fresh token reference on every call, so a token refreshed between calls is picked up. If no
 * token is set, any call throws before reaching the API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DeviceCloud.APIClient;
using Common.Xamarin.User;
using System.Threading.Tasks;

namespace BridaRa.Services
{
    public class UserService: IUserService
    {
        private readonly IDataAPI _api;
        private readonly IAuthenticationService _authSvc;

        public UserService(IDataAPI api, IAuthenticationService authService)
        {
            _api = api;
            _authSvc = authService;

        }
        public async Task<List<UserViewModel>> GetAllUsers()
        {
            // Each user from the API is converted, and the result is returned as a new list.
            var allUsers = await _api.GetAllUsers(_authSvc.Token.AccessToken);
            return allUsers.Select(user => user.ToViewModel()).ToList();
        }

        public async Task<UserViewModel> GetUserByUsername(string username)
        {
            var user = await _api.GetUserByUsername(username, _authSvc.Token.AccessToken);
            return user.ToViewModel();
        }

        public async Task<UserViewModel> GetUser(long id)
        {
            var user = await _api.GetUser(id, _authSvc.Token.AccessToken);
            return user.ToViewModel();
        }

        public Task AddNewUser(UserViewModel user)
        {
            // Returns the API task directly instead of awaiting it. Failures still surface when
            // the caller awaits.
            return _api.AddNewUser(user.ToNetModel(), _authSvc.Token.AccessToken);
        }

        public async Task EditUser(UserViewModel user)
        {
            await _api.EditUser(user.ToNetModel(), _authSvc.Token.AccessToken);
        }

        public async Task DeleteUser(long id)
        {
            await _api.DeleteUser(id, _authSvc.Token.AccessToken);
        }

        public async Task<UserViewModel> GetCurrentUser(string userName)
        {
            // Only delegates to the username lookup, and the result is the same user view model.
            return await GetUserByUsername(userName);
        }
    }
}
