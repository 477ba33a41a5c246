using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using NetworkSettingRPCClient;
using NetworkSetting.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Microsoft.Phone.Tasks;

namespace NetworkSetting.View
{
    public partial class Register : PhoneApplicationPage
    {
        /// <summary>
        /// Holds the app id, app name and call states read from the query string, so the dialog
        /// handlers can use them after navigation.
        /// </summary>
        private RegisterModel viewModel;
        private CallLookUpRegistrationDialog ConfirmOperationDialog;
        private MessageBoxPrompt NotWhiteListedNote;
        private RebootPrompt RebootPromptInstance;
        /// <summary>
        /// Set when the restart prompt is shown, so that leaving the page while it is up still
        /// sends the reminder toast. It is cleared once a restart begins or the toast has already
        /// been sent.
        /// </summary>
        private bool rebooting = false;

        public Register()
        {
            InitializeComponent();

            viewModel = new RegisterModel();

            DataContext = viewModel;

            ConfirmOperationDialog = new CallLookUpRegistrationDialog();
            NotWhiteListedNote = new MessageBoxPrompt();
            RebootPromptInstance = new RebootPrompt();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Removing before adding keeps a single subscription when OnNavigatedTo runs more than
            // once on the same page instance.
            ConfirmOperationDialog.RegistrationDialogDeclined -= DeclineHandler;
            ConfirmOperationDialog.RegistrationDialogDeclined += DeclineHandler;
            ConfirmOperationDialog.RegistrationDialogAccepted -= StartRegistration;
            ConfirmOperationDialog.RegistrationDialogAccepted += StartRegistration;

            NotWhiteListedNote.MessageBoxPromptOk -= ConfirmationHandler;
            NotWhiteListedNote.MessageBoxPromptOk += ConfirmationHandler;

            RebootPromptInstance.RebootAccepted -= RebootAcceptedHandler;
            RebootPromptInstance.RebootAccepted += RebootAcceptedHandler;

            RebootPromptInstance.RebootDeclined -= RebootDeclinedHandler;
            RebootPromptInstance.RebootDeclined += RebootDeclinedHandler;

            // Launch from a caller-lookup app must carry all three of id, name and callstates.
            // Without them, the page falls through to the reboot check.
            if (NavigationContext.QueryString.ContainsKey("id") &&
                NavigationContext.QueryString.ContainsKey("name") &&
                NavigationContext.QueryString.ContainsKey("callstates"))
            {
                viewModel.Guid = NavigationContext.QueryString["id"];
                viewModel.AppName = NavigationContext.QueryString["name"];

                String strStates = NavigationContext.QueryString["callstates"];
                // Int32.Parse throws on a missing number or one that is not numeric, so callstates
                // must be a plain integer string.
                viewModel.CallStates = Int32.Parse(strStates);

                //check if this application is white listed
                bool result = App.uiccInfoPrt.IsWhiteListed(viewModel.Guid);

                if (result)
                {
                    String strTitle = AppResources.NwwpNetworkCallerIDDialogTitleText;
                    String mString = AppResources.NwwpNetworkCallerIDDialogInfoText;
                    String[] parts = null;
                    // The resource text must contain exactly one "{0}". For example, "Allow {0}?"
                    // splits into "Allow " and "?", and the app name goes between them. With no
                    // "{0}", parts[1] does not exist.
                    parts = Regex.Split(mString, "\\{0}");
                    String strText = parts[0];
                    strText = strText + viewModel.AppName + parts[1];
                    //Show a popup asking if the caller wants to enable this app
                    ConfirmOperationDialog.Show(this, strTitle, strText);
                }
                else
                {
                    FailedNote();
                }
            }
            else if (NavigationContext.QueryString.ContainsKey("reboot") &&
                NavigationContext.QueryString.ContainsKey("name"))
            {
                viewModel.AppName = NavigationContext.QueryString["name"];

                Reboot();
            }

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Any navigation away while the restart prompt is pending counts as a declined
            // restart, and the reminder toast fires.
            if (rebooting)
            {
                //Only in the case where the user selects the back button
                //on the reboot page, then toast for reboot
                RebootDeclinedHandler(this, EventArgs.Empty);
            }

            base.OnNavigatingFrom(e);
        }

        //Set to close application
        private void DeclineHandler(object sender, EventArgs e)
        {
            App.Log("Register: DeclineHandler");
            Application.Current.Terminate();
        }

        private void StartRegistration(object sender, EventArgs e)
        {
            App.Log("Register: StartRegistration");

            //trigger marketplace service update
            App.UpdateService();

            //create unique ID
            Guid guid = Guid.NewGuid();
            String UID = guid.ToString();

            // A fresh UID is written with every registration, so approving the same app twice
            // stores a different UID each time.
            App.uiccInfoPrt.WriteCallerIDInfoToRegistry(viewModel.AppName, viewModel.Guid, viewModel.CallStates, UID);

            //This  has to be committed - this is a reboot event
            CheckAndRebootIfRequired();
        }

        //Set to close application
        private void ConfirmationHandler(object sender, EventArgs e)
        {
            Application.Current.Terminate();
        }

        //This popup will appear in the case where the assistant app
        //was not white listed - in that case no operation is performed and the caller
        //application might have to take appropriate action
        private void FailedNote()
        {
            String strTitle = AppResources.NwwpNetworkCallerIDDialogTitleText;
            String mString = AppResources.NwwpNetworkCallerIDDialogNotListedInfoText;
            String[] parts = null;
            parts = Regex.Split(mString, "\\{0}");
            String strText = parts[0];
            strText = strText + viewModel.AppName + parts[1];
            String strButton = AppResources.NwwpNetworkDialogOkButtonText;
            NotWhiteListedNote.Show(this, strTitle, strText, strButton);
        }

        //If the service was updated, then reboot, else just terminate
        private void CheckAndRebootIfRequired()
        {
            // Stays true unless a restart prompt was shown, in which case the app must stay alive
            // for the user's answer.
            bool terminate = true;

            // If the update threw, the app ends without offering a restart, even when
            // serviceUpdated is set.
            if (App.serviceUpdateReturnedException)
            {
                App.Log("Service update returned exception");
            }
            else
            {
                if (App.serviceUpdated)
                {
                    terminate = false;

                    Reboot();
                }
            }

            if (terminate == true)
            {
                Application.Current.Terminate();
            }
        }

        private void Reboot()
        {
            // Unlike the caller-lookup dialog, this resource is filled with String.Format, so its
            // placeholder must be a valid format item.
            String strText = String.Format(AppResources.NwwpNetworkServiceUpdateDialogText, viewModel.AppName);

            rebooting = true;
            RebootPromptInstance.Show(
                this,
                AppResources.NwwpNetworkRestartDialogTitleText,
                strText);
        }

        private void RebootAcceptedHandler(object sender, EventArgs e)
        {
            // If the restart request fails, nothing happens and the prompt is simply gone.
            // rebooting stays true, so leaving the page later still sends the toast.
            bool result = App.Native.ServiceUpdateRestart();

            if (result)
            {
                // Cleared before navigating so that OnNavigatingFrom does not send the decline
                // toast on the way to RebootPage.
                rebooting = false;

                NavigationService.Navigate(new Uri("/View/RebootPage.xaml", UriKind.Relative));
            }
        }

        //Reboot required - Toast
        private void RebootDeclinedHandler(object sender, EventArgs e)
        {
            // Cleared first because Terminate may raise OnNavigatingFrom, which would otherwise
            // call this handler a second time.
            rebooting = false;

            Guid guid = new Guid("62f172d1-f552-4749-871c-2afd1c95c245");

            String mString = "app://62f172d1-f552-4749-871c-2afd1c95c245/_default";
            // The app name is appended without URI escaping. A name containing '&' or '=' will not
            // come back whole through the query string.
            mString = mString + "?reboot=true" + "&name=" + viewModel.AppName;

            //toast it
            App.uiccInfoPrt.InvokeToast(guid,
                                        mString,
                                        AppResources.NwwpNetworkRestartDialogTitleText,
                                        AppResources.NwwpNetworkCallerLookupToastText);

            Application.Current.Terminate();
        }
    }
}
