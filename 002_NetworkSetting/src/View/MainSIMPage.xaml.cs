using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using NetworkSetting.Resources;
using System.Windows.Controls;
using NetworkSettingRPCClient;

namespace NetworkSetting
{
	public sealed partial class MainSIMPage : PhoneApplicationPage
	{
		public MainSIMPage ()
		{
			// Required to initialize variables
			InitializeComponent (); 

			DataContext = App.gViewModel;

			// Sets the FlowDirection to RightToLeft for languages that require it.
			LayoutRoot.FlowDirection = App.IsRightToLeft () ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

			// Create the localized strings for the UI.
			InitializeLocalizedStrings ();



		}
		/// <summary>
		/// Runs on every arrival at the page, including back navigation, so friendly names follow
		/// changes made on the SIM pages.
		/// </summary>
		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			// 2011.07.31 : when navigating back to this page, update the UICC friendly name to reflect
			// the current session settings
			if (App.gViewModel.CallSettingsPageData.Uicc1Inserted) {
				App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID1, (byte)UiccSlot.Slot1);   

				// An empty friendly name falls back to the SPN; when both are empty the subtitle
				// stays empty.
				if (string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1FriendlyName) && !string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN1)) {
					App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.gViewModel.CallSettingsPageData.SPN1;
				} 

				App.gViewModel.CallSettingsPageData.Uicc1SubString = App.gViewModel.CallSettingsPageData.Uicc1FriendlyName;

			}

			if (App.gViewModel.CallSettingsPageData.Uicc2Inserted) {
				App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.uiccInfoPrt.RefreshFriendlyName (App.gViewModel.CallSettingsPageData.ICCID2, (byte)UiccSlot.Slot2);
				if (String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2FriendlyName) && !string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN2)) {
					App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.gViewModel.CallSettingsPageData.SPN2;
				}

				App.gViewModel.CallSettingsPageData.Uicc2SubString = App.gViewModel.CallSettingsPageData.Uicc2FriendlyName;
			}
		}

		// Create the subtitle texts for the dual SIM items
		private void InitializeLocalizedStrings()
		{   
			// Single-slot phones keep the subtitles from the page markup.
			if (App.gViewModel.CallSettingsPageData.UiccSlot2Exists) {
				// this parts create a second subtitle text for dual sim panorama item
				string resString;
				resString = AppResources.NwwpNetworkOperatorDualSIMSettingsTitle;

				string[] stringSplitArray = null;
				// The resource must hold exactly one {0}; with none, index 1 throws
				// IndexOutOfRangeException. Example: "SIM {0} settings" gives "SIM 1 settings" and
				// "SIM 2 settings".
				stringSplitArray = Regex.Split (resString, "\\{0}");          
				Sim1SubtitleText.Text = stringSplitArray[0];
				Sim1SubtitleText.Text = Sim1SubtitleText.Text + "1";
				Sim1SubtitleText.Text = Sim1SubtitleText.Text + stringSplitArray[1];

				Sim2SubtitleText.Text = stringSplitArray[0];
				Sim2SubtitleText.Text = Sim2SubtitleText.Text + "2";
				Sim2SubtitleText.Text = Sim2SubtitleText.Text + stringSplitArray[1];
			}
		}

		// Handle selection changed on SIM1 PanoramaItem
		private void SIM1_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
		{          
			// A missing or locked SIM ignores the tap, so its settings page never opens.
			if (App.gViewModel.CallSettingsPageData.Uicc1Inserted && 
				App.gViewModel.CallSettingsPageData.Uicc1Locked != (uint)FemtoCellSimModes.SIM_LOCKED) {

				NavigationService.Navigate (new Uri ("/View/Sim1Page.xaml", UriKind.Relative));
			}
		}

		// Handle selection changed on SIM2 PanoramaItem
		private void SIM2_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
		{  
			// Slot 2 also ignores taps while IsUpdatingUicc2 is true; slot 1 has no such check.
			if (App.gViewModel.CallSettingsPageData.Uicc2Inserted && 
				App.gViewModel.CallSettingsPageData.Uicc2Locked != (uint)FemtoCellSimModes.SIM_LOCKED && 
				!App.gViewModel.CallSettingsPageData.IsUpdatingUicc2) {

				NavigationService.Navigate (new Uri ("/View/Sim2Page.xaml", UriKind.Relative));
			}
		}
	}
}
