/*
 * Holds the signed-in user: full name, login time, user name, password, and the user and group
 * UIDs that LoginResult also carries.
 */
using System;
using System.Xml.Serialization;

namespace PelvoVio.Model
{
    public class User
    {
        public string FullName { get; set; }
        public DateTime LoginDateTime { get; set; }
        public string Username { get; set; }
        /// <summary>Not written with the login App.SetUserDetails stores.</summary>
        [XmlIgnore]
        public string Password { get; set; }
        public string UserUID { get; set; }
        public string UserGroupUID { get; set; }
    }
}
