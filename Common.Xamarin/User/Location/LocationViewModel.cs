/*
 * Maps an account location between the cloud LocationVm and LocationViewModel. The editable name,
 * description and address fields are set through BindableBase.SetProperty. The ids, the user list
 * and the screen state (Edit, ConcreteId) are plain auto-properties. Users are converted one by
 * one, using their own ToViewModel and ToNetModel, in both directions. Edit and ConcreteId exist
 * only on the view model: ToViewModel leaves them at false and 0, and ToNetModel drops them.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Xamarin.Utils;
using DeviceCloud.Domain;

namespace Common.Xamarin.User.Location
{
    /// <summary>
    /// A location of the account (LocationVm) with the users who belong to it. Edit and ConcreteId
    /// carry the location screen's state: whether it opens for editing and which stored location
    /// to read again.
    /// </summary>
    public class LocationViewModel : BindableBase
    {
        private string _name;
        private string _description;
        private string _address1;
        private string _address2;
        private string _city;
        private string _state;
        private string _zip;
        private string _country;

        /// <summary>
        /// Id and ConcreteId are separate values. ToViewModel sets only Id, so ConcreteId stays 0
        /// until screen code assigns it.
        /// </summary>
        public long Id { get; set; }
        public long AccountId { get; set; }
        public long ParentLocationId { get; set; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string Address1
        {
            get => _address1;
            set => SetProperty(ref _address1, value);
        }

        public string Address2
        {
            get => _address2;
            set => SetProperty(ref _address2, value);
        }

        public string City
        {
            get => _city;
            set => SetProperty(ref _city, value);
        }

        public string State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public string Zip
        {
            get => _zip;
            set => SetProperty(ref _zip, value);
        }

        public string Country
        {
            get => _country;
            set => SetProperty(ref _country, value);
        }

        /// <summary>
        /// Setting this list does not go through SetProperty, unlike the text fields above.
        /// ToViewModel always fills it, but the setter still accepts null.
        /// </summary>
        public List<UserViewModel> LocationUsers { get; set; }

        public bool Edit { get; set; }

        public long ConcreteId { get; set; }
    }

    public static class LocationExtensions
    {
        /// <summary>
        /// A location without users gets an empty user list.
        /// </summary>
        public static LocationViewModel ToViewModel(this LocationVm location)
        {
            // Fields are copied one to one. Only LocationUsers is rebuilt, and a missing user list
            // becomes an empty list.
            return new LocationViewModel
            {
                Id = location.Id,
                AccountId = location.AccountId,
                ParentLocationId = location.ParentLocationId,
                Name = location.Name,
                Description = location.Description,
                Address1 = location.Address1,
                Address2 = location.Address2,
                City = location.City,
                State = location.State,
                Zip = location.Zip,
                Country = location.Country,
                LocationUsers = location.LocationUsers?.Select(user => user.ToViewModel()).ToList() ??
                                new List<UserViewModel>()
            };
        }

        /// <summary>
        /// The reverse conversion keeps a null user list as null rather than substituting an empty
        /// one, so LocationVm.LocationUsers can be null here.
        /// </summary>
        public static LocationVm ToNetModel(this LocationViewModel location)
        {
            return new LocationVm
            {
                Id = location.Id,
                AccountId = location.AccountId,
                ParentLocationId = location.ParentLocationId,
                Name = location.Name,
                Description = location.Description,
                Address1 = location.Address1,
                Address2 = location.Address2,
                City = location.City,
                State = location.State,
                Zip = location.Zip,
                Country = location.Country,
                LocationUsers = location.LocationUsers?.Select(user => user.ToNetModel()).ToList()
            };
        }
    }
}
