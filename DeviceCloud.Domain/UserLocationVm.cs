/*
 * Links one user to one location by their ids.
 */
using DeviceCloud.Domain;

namespace DeviceCloud.Domain
{
    public class UserLocationVm  
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long LocationId { get; set; }
    }
}
