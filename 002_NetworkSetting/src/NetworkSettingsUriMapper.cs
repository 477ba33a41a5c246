/*
 * Maps incoming launch URIs to app pages. The URI is URL-decoded and then tested in a fixed order:
 * the dual-SIM settings scheme, any other settings-scheme URI, the call-lookup register prefix,
 * and finally any URI containing "reboot". A URI that matches none of these is returned unchanged.
 */
using System;
using System.Net;
using System.Windows.Navigation;

namespace NetworkSetting
{
    class NetworkSettingsUriMapper : UriMapperBase
    {
        private const string register = "lumiacalllookup:register";
        private const string mainPageUri = "/View/MainPage.xaml";

        public override Uri MapUri(Uri uri)
        {
            string decodedUri = HttpUtility.UrlDecode(uri.ToString());

            //for DualSIM settings
            if (decodedUri.Contains("nokianetworksettings://dualsimsettings") == true)
            {
                App.gViewModel.CallSettingsPageData.IsDualSIMUriLaunch = true;
                return new Uri("/View/DualCallSettingsPage.xaml?id=SmartDualSIMSettings", UriKind.Relative);
            }

            else if (decodedUri.Contains("nokianetworksettings://") == true)
            {
                return new Uri(mainPageUri, UriKind.Relative);
            }

            // If uri didn't have "nokianetworksettings" catch  lumiacalllookup:/ 
            if (decodedUri.Contains(register) == true)
            {
                // The text after the prefix becomes the Register page's suffix, so
                // "lumiacalllookup:register?x=1" maps to "/View/Register.xaml?x=1".
                int first = decodedUri.IndexOf(register) + register.Length;
                string resultString = decodedUri.Substring(first);
                decodedUri = HttpUtility.UrlEncode(resultString);
                return new Uri("/View/Register.xaml" + resultString, UriKind.Relative);
            }
            else if (decodedUri.Contains("reboot") == true)
            {
                // The suffix is the text after the main page path, so
                // "/View/MainPage.xaml?reboot=1" maps to "/View/Register.xaml?reboot=1".
                int first = decodedUri.IndexOf(mainPageUri) + mainPageUri.Length;
                string resultString = decodedUri.Substring(first);
                decodedUri = HttpUtility.UrlEncode(resultString);
                return new Uri("/View/Register.xaml" + resultString, UriKind.Relative);
            }

            return uri;
        }
    }
}
