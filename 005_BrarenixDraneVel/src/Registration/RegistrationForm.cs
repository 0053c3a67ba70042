using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Brarenix.DraneVel.Registration.Forms;

namespace Brarenix.DraneVel.Registration
{
    /// <summary>
    /// The registration window. It shows the form that RegistrationType.Type names ("ShortForm",
    /// "Nordanix", anything else DefaultForm) and gives it the prefilled data, the country, state
    /// and province lists, its title and closing. The forms post to endpoint.
    /// </summary>
    public class RegistrationForm : Window
    {
        public RegistrationType registrationType;

        public RegistrationForm(RegistrationType registrationType_, string endpoint)
        {
            registrationType = registrationType_;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            switch (registrationType.Type)
            {
                case "ShortForm":
                    Content = new ShortForm(this, endpoint);
                    break;
                case "Nordanix":
                    Content = new Nordanix(this, endpoint);
                    break;
                default:
                    Content = new DefaultForm(this, endpoint);
                    break;
            }
        }

        public void CloseWindow()
        {
            Close();
        }

        /// <summary>
        /// Two-letter region codes ("US", "CA", ...) and their English names, sorted by name.
        /// </summary>
        public Dictionary<string, string> GetCountries()
        {
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(culture => new RegionInfo(culture.Name))
                .Where(region => region.TwoLetterISORegionName.Length == 2)
                .GroupBy(region => region.TwoLetterISORegionName)
                .Select(group => group.First())
                .OrderBy(region => region.EnglishName)
                .ToDictionary(region => region.TwoLetterISORegionName, region => region.EnglishName);
        }

        /// <summary>
        /// US states by postal code, after the blank entry "1" that the forms treat as none chosen.
        /// </summary>
        public Dictionary<string, string> GetStates()
        {
            return new Dictionary<string, string>
            {
                { "1", "" },
                { "AL", "Alabama" }, { "AK", "Alaska" }, { "AZ", "Arizona" }, { "AR", "Arkansas" },
                { "CA", "California" }, { "CO", "Colorado" }, { "CT", "Connecticut" }, { "DE", "Delaware" },
                { "DC", "District of Columbia" }, { "FL", "Florida" }, { "GA", "Georgia" }, { "HI", "Hawaii" },
                { "ID", "Idaho" }, { "IL", "Illinois" }, { "IN", "Indiana" }, { "IA", "Iowa" },
                { "KS", "Kansas" }, { "KY", "Kentucky" }, { "LA", "Louisiana" }, { "ME", "Maine" },
                { "MD", "Maryland" }, { "MA", "Massachusetts" }, { "MI", "Michigan" }, { "MN", "Minnesota" },
                { "MS", "Mississippi" }, { "MO", "Missouri" }, { "MT", "Montana" }, { "NE", "Nebraska" },
                { "NV", "Nevada" }, { "NH", "New Hampshire" }, { "NJ", "New Jersey" }, { "NM", "New Mexico" },
                { "NY", "New York" }, { "NC", "North Carolina" }, { "ND", "North Dakota" }, { "OH", "Ohio" },
                { "OK", "Oklahoma" }, { "OR", "Oregon" }, { "PA", "Pennsylvania" }, { "RI", "Rhode Island" },
                { "SC", "South Carolina" }, { "SD", "South Dakota" }, { "TN", "Tennessee" }, { "TX", "Texas" },
                { "UT", "Utah" }, { "VT", "Vermont" }, { "VA", "Virginia" }, { "WA", "Washington" },
                { "WV", "West Virginia" }, { "WI", "Wisconsin" }, { "WY", "Wyoming" }
            };
        }

        /// <summary>
        /// Canadian provinces and territories by postal code, after the blank entry "2" that the
        /// forms treat as none chosen.
        /// </summary>
        public Dictionary<string, string> GetProvinces()
        {
            return new Dictionary<string, string>
            {
                { "2", "" },
                { "AB", "Alberta" }, { "BC", "British Columbia" }, { "MB", "Manitoba" },
                { "NB", "New Brunswick" }, { "NL", "Newfoundland and Labrador" }, { "NS", "Nova Scotia" },
                { "NT", "Northwest Territories" }, { "NU", "Nunavut" }, { "ON", "Ontario" },
                { "PE", "Prince Edward Island" }, { "QC", "Quebec" }, { "SK", "Saskatchewan" },
                { "YT", "Yukon" }
            };
        }
    }
}
