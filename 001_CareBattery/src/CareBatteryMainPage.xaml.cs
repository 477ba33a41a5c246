/*
 * Shows live battery readings on a phone page, refreshed once a second. A COM object and a status
 * code are read from application resources in the constructor. While the status is OK, a
 * DispatcherTimer calls Timer_Tick, which fills a BQ_Data from GetSystemPowerStatus, writes
 * voltage, current direction and charge percentage to text blocks, and passes the percentage to
 * Update_Image. Leaving the page stops and drops the timer, and returning to it builds a new one,
 * so readings are taken only while the page is shown.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Navigation;
using System.Runtime.InteropServices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;

namespace CareBattery
{
    /// <summary>
    /// Receives every reading as the out parameter of the COM call, so the order and 16-bit widths
    /// of these fields decide where each value lands.
    /// </summary>
    public struct BQ_Data
    {
        public UInt16 Control;
        public Int16 AtRate;
        public UInt16 AtRateTTE;
        public UInt16 Temp;
        /// <summary>
        /// Timer_Tick divides this by 1000 for display, so 3850 shows as "3.85 V".
        /// </summary>
        public UInt16 Voltage;
        public UInt16 Flags;
        public UInt16 NomAvailCap;
        public UInt16 FullAvailCap;
        public UInt16 RemCap;
        public UInt16 FullChgCap;
        /// <summary>
        /// Signed: Timer_Tick treats positive values as charging and zero or negative values as
        /// discharging.
        /// </summary>
        public Int16 AvgCurr;
        public UInt16 TTE;
        public UInt16 TTF;
        public UInt16 StbyCurr;
        public UInt16 StbyTTE;
        public UInt16 MaxLoadCurr;
        public UInt16 MaxLoadTTE;
        public UInt16 AvailEnergy;
        public UInt16 AvgPow;
        public UInt16 TTEAtConstPow;
        public UInt16 StateOfHlth;
        public UInt16 CycleCnt;
        /// <summary>
        /// Used as a percentage both for the text and for choosing the battery image.
        /// </summary>
        public UInt16 StateOfChg;
    }

    /// <summary>
    /// As an IUnknown-based COM interface, its methods are reached by their position in the
    /// declared order.
    /// </summary>
    [ComImport]
    [Guid("73910E1B-1164-4AC5-A744-2A6EA6FB41AF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBatteryInterface
    {
        void GetSystemPowerStatus(out BQ_Data data);
    }

    public partial class CareBatteryMainPage : PhoneApplicationPage
    {
        const uint OK = 0;

        /// <summary>
        /// Exclusive upper bounds for the five images: 40 is not below L2 but is below L3, so it
        /// shows image 3.
        /// </summary>
        const uint Battery_L1 = 15;
        const uint Battery_L2 = 40;
        const uint Battery_L3 = 65;
        const uint Battery_L4 = 90;

        IBatteryInterface batteryObject;
        DispatcherTimer timer;

        /// <summary>
        /// Reused and overwritten by each tick's COM call.
        /// </summary>
        BQ_Data bqdata = new BQ_Data();

        public CareBatteryMainPage()
        {
            InitializeComponent();

            // The timer is created only when the stored status equals OK; otherwise no timer
            // exists here, and OnNavigatedTo creates none either.
            uint status = (uint)Application.Current.Resources["OddtComStatus"];

            if (status == OK)
            {
                batteryObject = (IBatteryInterface)Application.Current.Resources["OddtCom"];

                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += Timer_Tick;
                timer.Start();
            }
        }

        ~CareBatteryMainPage()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Any exception from this call or the UI updates is only written to the console,
                // so the page keeps its previous values and the next tick tries again.
                batteryObject.GetSystemPowerStatus(out bqdata);

                int current;
                bool charging;
                // Assigning to int widens the Int16 first, so an AvgCurr of -250 shows as "250 mA
                // (Discharging)" and even -32768 negates without overflow.
                if (bqdata.AvgCurr <= 0)
                {
                    current = -bqdata.AvgCurr;
                    charging = false;
                }
                else
                {
                    current = bqdata.AvgCurr;
                    charging = true;
                }

                CurrentVoltage.Text = (((double)bqdata.Voltage) / 1000).ToString() + " V";
                ChargeStaus.Text = charging ? " (Charging)" : " (Discharging)";
                CurrentCurrent.Text = current.ToString() + " mA";
                ChargePercentage.Text = "Charged  " + bqdata.StateOfChg.ToString() + "%";
                Update_Image(bqdata.StateOfChg);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void Update_Image(UInt16 chargePercent)
        {
            try
            {
                Uri uri;
                // Values of 90 and above, including anything over 100, fall through to image 5.
                if (chargePercent < CareBatteryMainPage.Battery_L1)
                {
                    uri = new Uri("/CareBattery;component/qgn_charging_large1.png", UriKind.Relative);
                }
                else if (chargePercent < CareBatteryMainPage.Battery_L2)
                {
                    uri = new Uri("/CareBattery;component/qgn_charging_large2.png", UriKind.Relative);
                }
                else if (chargePercent < CareBatteryMainPage.Battery_L3)
                {
                    uri = new Uri("/CareBattery;component/qgn_charging_large3.png", UriKind.Relative);
                }
                else if (chargePercent < CareBatteryMainPage.Battery_L4)
                {
                    uri = new Uri("/CareBattery;component/qgn_charging_large4.png", UriKind.Relative);
                }
                else
                {
                    uri = new Uri("/CareBattery;component/qgn_charging_large5.png", UriKind.Relative);
                }

                // A new BitmapImage is built on every tick, even when the level has not changed.
                ChargeImg.Source = new BitmapImage(uri);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (timer != null)
            {
                // Setting the field to null is what lets OnNavigatedTo build a fresh timer when
                // the user comes back.
                timer.Stop();
                timer = null;
            }
            base.OnNavigatingFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Creation is skipped when the constructor's timer is still live, avoiding a second
            // Tick subscription on first arrival, and when there is no battery object to read.
            if (timer == null && batteryObject != null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += Timer_Tick;
                timer.Start();
            }
            base.OnNavigatedTo(e);
        }
    }
}
