/*
 * A user's profile as the shared code sees it, with one property for each UserDetailsResult field,
 * UserDetails replacing the str prefix; ISoapService.getUserDetails returns a collection of these.
 */
namespace PelvoVio.Models
{
    public class UserDetails
    {
        public string UserDetailsUID { get; set; }
        public string UserDetailsFullName { get; set; }
        public string UserDetailsNickName { get; set; }
        public string UserDetailsEmailAddr { get; set; }
        public string UserDetailsContactNo { get; set; }
        public string UserDetailsOfficeContactNo { get; set; }
        public string UserDetailsOfficeEmailAddr { get; set; }
        public string UserDetailsFaxNo { get; set; }
        public string UserDetailsUserGroupName { get; set; }
        public string UserDetailsAccountStatusName { get; set; }
    }
}
