/*
 * Shows the first SIM's call settings, bound to the app-wide view model App.gViewModel. The
 * constructor fills the title and operator-language texts and subscribes to slot changes. A return
 * to the page by back navigation refreshes the friendly name of each inserted SIM, falling back to
 * its SPN when no name is stored. A slot-1 state of 3 sends the page back, and the slot
 * subscription is removed only when the page is left by back navigation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using NetworkSettingRPCClient;
using System.Text.RegularExpressions;
using System.Windows.Navigation;
using System.Windows.Documents;
using System.Windows.Media;

namespace NetworkSetting
{
    public sealed partial class Sim1Page : PhoneApplicationPage
    {
        public Sim1Page()
        {
            InitializeComponent();
            InitializeLocalizedStrings();
            // Bindings read the same CallSettingsPageData object that OnNavigatedTo later updates.
            DataContext = App.gViewModel;

            #region SIM1 page right to left / left to right sort
            if (App.IsRightToLeft())
            {
                NetworkTitleHeader.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                NetworkTitleHeader.FlowDirection = FlowDirection.LeftToRight;
            }
            #endregion

            // Subscribes on the shared view model at construction; OnNavigatedFrom removes the
            // handler only on back navigation, so a forward navigation keeps it attached.
            App.gViewModel.UiccSlotChanged += UiccSlotChanged;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Only a return by back navigation refreshes the names; a first visit keeps the title
            // set in the constructor.
            if (e.NavigationMode == NavigationMode.Back)
            {
                if (App.gViewModel.CallSettingsPageData.Uicc1Inserted)
                {
                    App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID1, 1);

                    // With no friendly name returned, SPN1 is used if present; if both are empty,
                    // the empty name stays and is copied into Uicc1SubString.
                    if (String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1FriendlyName))
                    {
                        if (!string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN1))
                        {
                            App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.gViewModel.CallSettingsPageData.SPN1;
                        }
                    }

                    App.gViewModel.CallSettingsPageData.Uicc1SubString = App.gViewModel.CallSettingsPageData.Uicc1FriendlyName;
                }

                if (App.gViewModel.CallSettingsPageData.Uicc2Inserted)
                {
                    // Slot 2 is refreshed the same way, using ICCID2, index 2 and SPN2 as the
                    // fallback.
                    App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID2, 2);

                    if (String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2FriendlyName))
                    {
                        if (!string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN2))
                        {
                            App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.gViewModel.CallSettingsPageData.SPN2;
                        }
                    }

                    App.gViewModel.CallSettingsPageData.Uicc2SubString = App.gViewModel.CallSettingsPageData.Uicc2FriendlyName;
                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Back)
            {
                App.gViewModel.UiccSlotChanged -= UiccSlotChanged;
            }

            base.OnNavigatedFrom(e);
        }

        private void UiccSlotChanged(int slotNumber, int slotState)
        {
            // Only slot 1 with state 3 triggers a return; other slots and states are ignored.
            // CanGoBack prevents calling GoBack when there is no previous page.
            if (slotNumber == 1 && slotState == 3)
            {
                if (this.NavigationService.CanGoBack)
                    this.NavigationService.GoBack();
            }
        }

        private void InitializeLocalizedStrings()
        {
            String[] NWInsertedParts = null;

            // Title order: the stored friendly name, otherwise the single-SIM text when slot 2
            // does not exist, otherwise the SIM1 text.
            if (!String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1FriendlyName))
            {
                SimTitle.Text = App.gViewModel.CallSettingsPageData.Uicc1FriendlyName;
            }
            else
            {
                if (App.gViewModel.CallSettingsPageData.UiccSlot2Exists == false)
                {
                    SimTitle.Text = NetworkSetting.Resources.AppResources.NwwpNetworkPhoneNumberSingleSIMTextText;
                }
                else
                {
                    SimTitle.Text = NetworkSetting.Resources.AppResources.NwwpNetworkPhoneNumberSIM1TextText;
                }
            }

            // Splits the resource at its {0} placeholder, and only the part before it is used
            // below. For example, "Language: {0}" yields the prefix "Language: ", which is
            // followed by PREFLANG_1.
            NWInsertedParts = Regex.Split(NetworkSetting.Resources.AppResources.NwwpNetworkOperatorProfileLanguage, "\\{0}");

            #region Left To Right / Right to Left for Language Text
            if (App.IsRightToLeft())
            {
                ProfLang.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                ProfLang.FlowDirection = FlowDirection.LeftToRight;
            }
            #endregion


            ProfLang.Text = NWInsertedParts[0] + App.gViewModel.CallSettingsPageData.PREFLANG_1;

            // ForeBrush is null if the resource is missing or is not a SolidColorBrush.
            SolidColorBrush ForeBrush = Application.Current.Resources["SDInfoTextBrush"] as SolidColorBrush;

            // The indication line is built only when LANGINDICATION_1 is non-empty. It has two
            // runs: the prefix in PhoneBackgroundBrush and the value in SDInfoTextBrush.
            if (!String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.LANGINDICATION_1))
            {
                InitLang.Inlines.Add(new Run { Text = NWInsertedParts[0], Foreground = (System.Windows.Media.SolidColorBrush)this.Resources["PhoneBackgroundBrush"] });
                InitLang.Inlines.Add(new Run { Text = App.gViewModel.CallSettingsPageData.LANGINDICATION_1, Foreground = ForeBrush });

                #region Lang Indication Left To Right / Right to Left
                if (App.IsRightToLeft())
                {
                    InitLang.FlowDirection = FlowDirection.RightToLeft;
                }
                else
                {
                    InitLang.FlowDirection = FlowDirection.LeftToRight;
                }
                #endregion
            }
        }
    }
}
