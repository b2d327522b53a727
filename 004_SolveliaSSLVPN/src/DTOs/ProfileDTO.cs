using Newtonsoft.Json;
using Solvelia.SSLVPN.Profiles;

namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// Represents the stored form of a profile; restrictions and settings are kept as JSON text.
    /// </summary>
    public class ProfileDTO
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Restrictions { get; set; } = string.Empty;
        public string Settings { get; set; } = string.Empty;

        /// <summary>
        /// Empty or unreadable parts give the defaults: everything allowed, nothing locked.
        /// </summary>
        public Profile ToProfile()
        {
            var restrictions = string.IsNullOrEmpty(Restrictions) ? null : JsonConvert.DeserializeObject<Restrictions>(Restrictions);
            var settings = string.IsNullOrEmpty(Settings) ? null : JsonConvert.DeserializeObject<ProfileSettings>(Settings);

            return new Profile(restrictions ?? new Restrictions(), settings ?? new ProfileSettings())
            {
                Id = Id,
                Name = Name
            };
        }
    }
}
