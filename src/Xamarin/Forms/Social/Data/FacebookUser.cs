/*
 * Holds a Facebook user's id, token, names, email and picture. The constructor copies each
 * argument into the matching property, storing imageUrl as Picture, and every property stays
 * settable afterwards.
 */
using System;

namespace Xamarin.Forms.Social.Data
{
    public class FacebookUser
    {
        public FacebookUser(String id, String token, String firstName, String lastName, String email, String imageUrl)
        {
            Id = id;
            Token = token;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            Picture = imageUrl;          
        }
        public String Id { get; set; }
        public String Token { get; set; }
        public String FirstName { get; set; }
        public String LastName { get; set; }
        public String Email { get; set; }
        public String Picture { get; set; }
    }
}
