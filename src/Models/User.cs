/*
 * User profile that is stored in SQLite and read from JSON. A display name is built from name
 * fields, and the avatar is turned from an embedded base64 string into a cached image.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SQLite;
using System;
using Xamarin.Forms;

namespace Sollalin.Models
{
    public class User
    {
        /// <summary>
        /// The local auto-increment key is left out of JSON, so it never travels to or from the
        /// service.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey,AutoIncrement]
        public int id { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string name { get; set; }
        public string preferred_language { get; set; }
        public string sys_id { get; set; }
        public string user_name { get; set; }
        public string avatar { get; set; }

        [JsonIgnore]
        public string FullName
        {
            // Joins name and last_name, not first_name; Trim drops the stray space when either
            // part is missing.
            get { return (name + " " + last_name).Trim(); }
        }
        /// <summary>
        /// Cache for AvatarImage; it stays null until the first successful read.
        /// </summary>
        ImageSource avatarImage;
        /// <summary>
        /// Built only on the first read that yields an image, and later reads return the same
        /// object. An empty avatar gives profile.png.
        /// </summary>
        public ImageSource AvatarImage 
        {
            get 
            {
                if (avatarImage == null)
                {
                    if (!string.IsNullOrEmpty(avatar))
                    {
                        try
                        {
                            // Everything after the "base64," marker is taken as the payload, and
                            // the part before it (such as a data-URI prefix) is discarded.
                            string[] splitted = avatar.Split(new string[] { "base64," }, StringSplitOptions.RemoveEmptyEntries);
                            // With no marker there is only one piece, so nothing is cached and
                            // null is returned; later reads try again.
                            if (splitted != null && splitted.Length > 1)
                            {
                                // Decoded here, so invalid data falls back to the profile image below.
                                var bytes = Convert.FromBase64String(splitted[1]);
                                // The factory makes a new MemoryStream over the same bytes on each
                                // call, so the image source can be read more than once.
                                avatarImage = ImageSource.FromStream(() =>
                                {
                                    var stream = new System.IO.MemoryStream(bytes);
                                    return stream;
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                            avatarImage = ImageSource.FromFile("profile.png");
                        }
                    }
                    else
                    {
                        avatarImage = ImageSource.FromFile("profile.png");
                    }
                }
                return avatarImage;
            } 
        }
    }
}
