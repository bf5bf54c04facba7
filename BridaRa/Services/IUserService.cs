/*
 * User operations: listing, looking up by username or id, adding, editing and deleting, all
 * asynchronous. GetCurrentUser also takes a username, alongside GetUserByUsername.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Common.Xamarin.User;

namespace BridaRa.Services
{
    public interface IUserService
    {
        Task<List<UserViewModel>> GetAllUsers();
        Task<UserViewModel> GetUserByUsername(string username);
        Task<UserViewModel> GetUser(long id);
        Task AddNewUser(UserViewModel user);
        Task EditUser(UserViewModel user);
        Task DeleteUser(long id);
        Task<UserViewModel> GetCurrentUser(string userName);
    }
}
