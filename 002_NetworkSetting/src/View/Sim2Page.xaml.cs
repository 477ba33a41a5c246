/*
 * Builds the page for the second SIM from App.gViewModel.CallSettingsPageData, which is also the
 * page's DataContext. The title comes from the SIM's friendly name or a fixed label, followed by a
 * profile language line and an optional language indication. The constructor fills these texts
 * once, after InitializeComponent, and then subscribes to the view model's UiccSlotChanged so that
 * a slot 2 change can close the page. On a Back return, the friendly name of each inserted SIM is
 * read again through App.uiccInfoPrt, falling back to its SPN. The subscription is dropped when
 * the page is left by Back.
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
    public sealed partial class Sim2Page : PhoneApplicationPage
    {
        public Sim2Page()
        {
            // This call must come first, because it assigns SimTitle, ProfLang, InitLang and
            // NetworkTitleHeader, and until then they are null for the code below.
            InitializeComponent();
            InitializeLocalizedStrings();
            DataContext = App.gViewModel;

            #region SIM2 page right to left / left to right sort
            if (App.IsRightToLeft())
            {
                NetworkTitleHeader.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                NetworkTitleHeader.FlowDirection = FlowDirection.LeftToRight;
            }
            #endregion

            // Subscribed on each construction and removed only on Back navigation, just as in
            // Sim1Page.
            App.gViewModel.UiccSlotChanged += UiccSlotChanged;
        }

        /// <summary>
        /// This mirrors Sim1Page: both SIM names are refreshed on a Back return, not only SIM 2's.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The page is only refreshed on a Back return. On a forward arrival the page was just
            // constructed, and its constructor has already read Uicc2FriendlyName.
            if (e.NavigationMode == NavigationMode.Back)
            {
                // A slot without a card is skipped and keeps its previous FriendlyName and
                // SubString.
                if (App.gViewModel.CallSettingsPageData.Uicc1Inserted)
                {
                    // RefreshFriendlyName is given the stored ICCID and the slot number. Its
                    // result overwrites the name even when it is empty, and the check below
                    // handles that case.
                    App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID1, 1);

                    // For example, a refreshed name of "" with SPN1 "Op" gives FriendlyName "Op".
                    // If both are empty, the name stays empty.
                    if (String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1FriendlyName))
                    {
                        if (!string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN1))
                        {
                            App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.gViewModel.CallSettingsPageData.SPN1;
                        }
                    }

                    // This copy comes after the SPN fallback so that SubString always equals the
                    // final name.
                    App.gViewModel.CallSettingsPageData.Uicc1SubString = App.gViewModel.CallSettingsPageData.Uicc1FriendlyName;
                }

                if (App.gViewModel.CallSettingsPageData.Uicc2Inserted)
                {
                    App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID2, 2);

                    if (String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2FriendlyName))
                    {
                        if (!string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN2))
                        {
                            App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.gViewModel.CallSettingsPageData.SPN2;
                        }
                    }

                    // Only the view model is updated here. SimTitle on this page was set once in
                    // the constructor and is not rewritten.
                    App.gViewModel.CallSettingsPageData.Uicc2SubString = App.gViewModel.CallSettingsPageData.Uicc2FriendlyName;
                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // A forward navigation keeps the handler, so slot changes still reach this page while
            // it sits in the back stack.
            if (e.NavigationMode == NavigationMode.Back)
            {
                App.gViewModel.UiccSlotChanged -= UiccSlotChanged;
            }

            base.OnNavigatedFrom(e);
        }

        private void UiccSlotChanged(int slotNumber, int slotState)
        {
            // Only slot 2 reaching state 3 closes this page.
            if (slotNumber == 2 && slotState == 3)
            {
                // GoBack is only called when there is a page to return to. With an empty back
                // stack the page stays open.
                if (this.NavigationService.CanGoBack)
                    this.NavigationService.GoBack();
            }
        }

        private void InitializeLocalizedStrings()
        {
            String[] NWInsertedParts = null;

            // For example, Uicc2FriendlyName "Work" gives the title "Work", and a null or "" name
            // gives the resource label.
            if (!String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2FriendlyName))
            {
                SimTitle.Text = App.gViewModel.CallSettingsPageData.Uicc2FriendlyName;
            }
            else
            {
                // Unlike Sim1Page, there is no single-SIM label, because this page is only for the
                // second slot.
                SimTitle.Text = NetworkSetting.Resources.AppResources.NwwpNetworkPhoneNumberSIM2TextText;
            }

            // Only parts[0] is used, the text in front of "{0}", which becomes the label before
            // the language value.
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

            // For example, parts[0] "Language: " and PREFLANG_2 "en" give "Language: en". A null
            // PREFLANG_2 concatenates as empty, which leaves only the label. If the resource has
            // no "{0}", Split returns it whole as parts[0].
            ProfLang.Text = NWInsertedParts[0] + App.gViewModel.CallSettingsPageData.PREFLANG_2;

            var SDInfoBrush = Application.Current.Resources["SDInfoTextBrush"];

            // When LANGINDICATION_2 is null or empty, InitLang gets no inlines and shows nothing.
            // This method runs only from the constructor, so the runs are added once per page
            // instance.
            if (!String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.LANGINDICATION_2))
            {
                // Drawn in the background colour so the invisible prefix keeps the indication
                // aligned with the language line.
                InitLang.Inlines.Add(new Run { Text = NWInsertedParts[0], Foreground = (System.Windows.Media.SolidColorBrush)this.Resources["PhoneBackgroundBrush"] });
                // The "as" cast gives a null Foreground, not an exception, when the resource is
                // not a SolidColorBrush. The prefix run above uses a direct cast instead.
                InitLang.Inlines.Add(new Run { Text = App.gViewModel.CallSettingsPageData.LANGINDICATION_2, Foreground = SDInfoBrush as SolidColorBrush });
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
