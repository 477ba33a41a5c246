/*
 * Holds observable data for two SIM slots: identity and language strings, lock and insertion
 * state, and friendly names, plus database version strings. It also holds three gated enable
 * flags: a link flag per slot and a dual SIM list picker flag. Each link can hold true only while
 * its slot is inserted and DCSEnablerFromTile is on. The picker can hold true only while both
 * slots are inserted and DCSEnablerFromTile is on. The insertion setters and the
 * DCSEnablerFromTile setter push their new value into the gated flags they affect, so the flags
 * follow whichever input changes. Turning DCSEnablerFromTile on also raises
 * StopProgressBarFromTile.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using NetworkSetting.Resources;
using Microsoft.Phone.Shell; 
using CellNative;
using NetworkSettingRPCClient;
using Nokia.Analytics;
using NetworkPlusCellularPRT;


namespace NetworkSetting
{
    public class CUiccData : ObservableObject
    {
        /// <summary>
        /// Raised by the DCSEnablerFromTile setter, with this object as sender and empty EventArgs,
        /// each time that flag changes from false to true while at least one handler is attached.
        /// </summary>
        public event EventHandler StopProgressBarFromTile;

        /// <summary>
        /// The slot 1 strings all start empty rather than null. String != compares contents, so
        /// assigning null counts as a change and notifies.
        /// </summary>
        private string _IMSI1 = "";
        public string IMSI1
        {
            get
            {
                return _IMSI1;
            }
            set
            {
                if (value != _IMSI1)
                {
                    _IMSI1 = value;
                    NotifyPropertyChanged("IMSI1");
                }
            }
        }

        private string _ICCID1 = "";
        public string ICCID1
        {
            get
            {
                return _ICCID1;
            }
            set
            {
                if (value != _ICCID1)
                {
                    _ICCID1 = value;
                    NotifyPropertyChanged("ICCID1");
                }
            }
        }
        private string _MCC1 = "";
        public string MCC1
        {
            get
            {
                return _MCC1;
            }
            set
            {
                if (value != _MCC1)
                {
                    _MCC1 = value;
                    NotifyPropertyChanged("MCC1");
                }
            }
        }

        private string _MNC1 = "";
        public string MNC1
        {
            get
            {
                return _MNC1;
            }
            set
            {
                if (value != _MNC1)
                {
                    _MNC1 = value;
                    NotifyPropertyChanged("MNC1");
                }
            }
        }

        private string _SPN1 = "";
        public string SPN1
        {
            get
            {
                return _SPN1;
            }
            set
            {
                if (value != _SPN1)
                {
                    _SPN1 = value;
                    NotifyPropertyChanged("SPN1");
                }
            }
        }

        private string _PNN1 = "";
        public string PNN1
        {
            get
            {
                return _PNN1;
            }
            set
            {
                if (value != _PNN1)
                {
                    _PNN1 = value;
                    NotifyPropertyChanged("PNN1");
                }
            }
        }

        private string _GID1_1 = "";
        public string GID1_1
        {
            get
            {
                return _GID1_1;
            }
            set
            {
                if (value != _GID1_1)
                {
                    _GID1_1 = value;
                    NotifyPropertyChanged("GID1_1");
                }
            }
        }

        private string _PREFLANG_1 = "";
        public string PREFLANG_1
        {
            get
            {
                return _PREFLANG_1;
            }
            set
            {
                if (value != _PREFLANG_1)
                {
                    _PREFLANG_1 = value;
                    NotifyPropertyChanged("PREFLANG_1");
                }
            }
        }

        private string _LANGINDICATION_1 = "";
        public string LANGINDICATION_1
        {
            get
            {
                return _LANGINDICATION_1;
            }
            set
            {
                if (value != _LANGINDICATION_1)
                {
                    _LANGINDICATION_1 = value;
                    NotifyPropertyChanged("LANGINDICATION_1");
                }
            }
        }

        /// <summary>
        /// Starts at 1 rather than the uint default of 0. Uicc2Locked starts the same way.
        /// </summary>
        private uint _Uicc1Locked = 1;
        public uint Uicc1Locked
        {
            get
            {
                return _Uicc1Locked;
            }
            set
            {
                if (value != _Uicc1Locked)
                {
                    _Uicc1Locked = value;
                    NotifyPropertyChanged("Uicc1Locked");
                }
            }
        }

        /// <summary>
        /// Starts empty and notifies only on a changed string.
        /// </summary>
        private string _Uicc1SubString = "";
        public string Uicc1SubString
        {
            get
            {
                return _Uicc1SubString;
            }
            set
            {
                if (value != _Uicc1SubString)
                {
                    _Uicc1SubString = value;
                    NotifyPropertyChanged("Uicc1SubString");
                }

            }
        }

        /// <summary>
        /// Inserting or removing SIM 1 also drives SIM1LinkEnabled and the dual SIM picker, so
        /// neither is left on for an empty slot.
        /// </summary>
        private bool _Uicc1Inserted = false;
        public bool Uicc1Inserted
        {
            get
            {
                return _Uicc1Inserted;
            }
            set
            {
                if (value != _Uicc1Inserted)
                {
                    // The field is stored before SIM1LinkEnabled and the picker are set, because
                    // their setters read Uicc1Inserted and would otherwise see the old state.
                    _Uicc1Inserted = value;
                    // Each dependent setter applies its own gate. SIM1LinkEnabled stays false
                    // unless DCSEnablerFromTile is on. The picker stays false unless slot 2 is
                    // also inserted and the tile flag is on. Example: with the tile flag off,
                    // inserting SIM 1 leaves both false until DCSEnablerFromTile is later set
                    // true.
                    SIM1LinkEnabled = _Uicc1Inserted;
                    DCSListPickerEnable = _Uicc1Inserted;
                    // Raised after the link and picker setters have raised their own
                    // notifications.
                    NotifyPropertyChanged("Uicc1Inserted");
                }
            }
        }

        private string _Uicc1FriendlyName = "";
        public string Uicc1FriendlyName
        {
            get
            {
                return _Uicc1FriendlyName;
            }
            set
            {
                if (value != _Uicc1FriendlyName)
                {
                    _Uicc1FriendlyName = value;
                    NotifyPropertyChanged("Uicc1FriendlyName");
                }
            }
        }

        /// <summary>
        /// The slot 2 strings mirror slot 1, with the same empty defaults and the same change
        /// check.
        /// </summary>
        private string _IMSI2 = "";
        public string IMSI2
        {
            get
            {
                return _IMSI2;
            }
            set
            {
                if (value != _IMSI2)
                {
                    _IMSI2 = value;
                    NotifyPropertyChanged("IMSI2");
                }
            }
        }

        private string _ICCID2 = "";
        public string ICCID2
        {
            get
            {
                return _ICCID2;
            }
            set
            {
                if (value != _ICCID2)
                {
                    _ICCID2 = value;
                    NotifyPropertyChanged("ICCID2");
                }
            }
        }

        private string _MCC2 = "";
        public string MCC2
        {
            get
            {
                return _MCC2;
            }
            set
            {
                if (value != _MCC2)
                {
                    _MCC2 = value;
                    NotifyPropertyChanged("MCC2");
                }
            }
        }

        private string _MNC2 = "";
        public string MNC2
        {
            get
            {
                return _MNC2;
            }
            set
            {
                if (value != _MNC2)
                {
                    _MNC2 = value;
                    NotifyPropertyChanged("MNC2");
                }
            }
        }

        private string _SPN2 = "";
        public string SPN2
        {
            get
            {
                return _SPN2;
            }
            set
            {
                if (value != _SPN2)
                {
                    _SPN2 = value;
                    NotifyPropertyChanged("SPN2");
                }
            }
        }

        private string _PNN2 = "";
        public string PNN2
        {
            get
            {
                return _PNN2;
            }
            set
            {
                if (value != _PNN2)
                {
                    _PNN2 = value;
                    NotifyPropertyChanged("PNN2");
                }
            }
        }

        private string _GID1_2 = "";
        public string GID1_2
        {
            get
            {
                return _GID1_2;
            }
            set
            {
                if (value != _GID1_2)
                {
                    _GID1_2 = value;
                    NotifyPropertyChanged("GID1_2");
                }
            }
        }

        private string _PREFLANG_2 = "";
        public string PREFLANG_2
        {
            get
            {
                return _PREFLANG_2;
            }
            set
            {
                if (value != _PREFLANG_2)
                {
                    _PREFLANG_2 = value;
                    NotifyPropertyChanged("PREFLANG_2");
                }
            }
        }

        private string _LANGINDICATION_2 = "";
        public string LANGINDICATION_2
        {
            get
            {
                return _LANGINDICATION_2;
            }
            set
            {
                if (value != _LANGINDICATION_2)
                {
                    _LANGINDICATION_2 = value;
                    NotifyPropertyChanged("LANGINDICATION_2");
                }
            }
        }

        private uint _Uicc2Locked = 1;
        public uint Uicc2Locked
        {
            get
            {
                return _Uicc2Locked;
            }
            set
            {
                if (value != _Uicc2Locked)
                {
                    _Uicc2Locked = value;
                    NotifyPropertyChanged("Uicc2Locked");
                }
            }
        }

        private string _Uicc2SubString = "";
        public string Uicc2SubString
        {
            get
            {
                return _Uicc2SubString;
            }
            set
            {
                if (value != _Uicc2SubString)
                {
                    _Uicc2SubString = value;
                    NotifyPropertyChanged("Uicc2SubString");
                }

            }
        }

        private bool _Uicc2Inserted = false;
        public bool Uicc2Inserted
        {
            get
            {
                return _Uicc2Inserted;
            }
            set
            {
                if (value != _Uicc2Inserted)
                {
                    // As for slot 1, the field is stored first so the dependent gates read the new
                    // insertion state. Removing SIM 2 forces SIM2LinkEnabled and the picker to
                    // false. Inserting it lets the link turn on only if the tile flag is on, and
                    // the picker only if SIM 1 is also inserted.
                    _Uicc2Inserted = value;
                    SIM2LinkEnabled = _Uicc2Inserted;
                    DCSListPickerEnable = _Uicc2Inserted;
                    NotifyPropertyChanged("Uicc2Inserted");
                }
            }
        }

        /// <summary>
        /// Starts false. The gated flags below read only the insertion flags, not this one.
        /// </summary>
        private bool _UiccSlot2Exists = false;
        public bool UiccSlot2Exists
        {
            get
            {
                return _UiccSlot2Exists;
            }
            set
            {
                if (value != _UiccSlot2Exists)
                {
                    _UiccSlot2Exists = value;
                    NotifyPropertyChanged("UiccSlot2Exists");
                }
            }
        }

        private string _Uicc2FriendlyName = "";
        public string Uicc2FriendlyName
        {
            get
            {
                return _Uicc2FriendlyName;
            }
            set
            {
                if (value != _Uicc2FriendlyName)
                {
                    _Uicc2FriendlyName = value;
                    NotifyPropertyChanged("Uicc2FriendlyName");
                }
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _IsUpdatingUicc2 = false;
        public bool IsUpdatingUicc2
        {
            get
            {
                return _IsUpdatingUicc2;
            }
            set
            {
                if (value != _IsUpdatingUicc2)
                {
                    _IsUpdatingUicc2 = value;
                    NotifyPropertyChanged("IsUpdatingUicc2");
                }
            }
        }

        private string _OperatorInfoVersion = "";
        public string OperatorInfoVersion
        {
            get
            {
                return _OperatorInfoVersion;
            }
            set
            {
                if (value != _OperatorInfoVersion)
                {
                    _OperatorInfoVersion = value;
                    NotifyPropertyChanged("OperatorInfoVersion");
                }
            }
        }

        private string _FWDBVersion = "0.0.0.0";
        public string FWDBVersion
        {
            get
            {
                return _FWDBVersion;
            }
            set
            {
                if (value != _FWDBVersion)
                {
                    _FWDBVersion = value;
                    NotifyPropertyChanged("FWDBVersion");
                }
            }
        }

        private Visibility _FWDBVisibility = Visibility.Collapsed;
        public Visibility FWDBVisibility
        {
            get
            {
                return _FWDBVisibility;
            }
            set
            {
                if (value != _FWDBVisibility)
                {
                    _FWDBVisibility = value;
                    NotifyPropertyChanged("FWDBVisibility");
                }
            }
        }

        private string _APPDBVersion = "0.0.0.0";
        public string APPDBVersion
        {
            get
            {
                return _APPDBVersion;
            }
            set
            {
                if (value != _APPDBVersion)
                {
                    _APPDBVersion = value;
                    NotifyPropertyChanged("APPDBVersion");
                }
            }
        }

        /// <summary>
        /// Starts false and can hold true only while Uicc1Inserted and DCSEnablerFromTile are both
        /// true.
        /// </summary>
        private bool _sIM1LinkEnabled = false;

        public bool SIM1LinkEnabled
        {
            get { return _sIM1LinkEnabled; }
            set 
            {
                if (value != _sIM1LinkEnabled)
                {
                    // The guard compares the requested value with the stored one before the gate
                    // runs. Asking for true while the gate is closed still raises a
                    // SIM1LinkEnabled notification, although the field stays false. Example: tile
                    // flag off, stored false, value true: the guard passes, false is stored again,
                    // and the notification fires.
                    _sIM1LinkEnabled = (!DCSEnablerFromTile||!Uicc1Inserted) ? false : value;
                    NotifyPropertyChanged("SIM1LinkEnabled"); 
                } 
            }
        }

        /// <summary>
        /// Starts false and can hold true only while Uicc2Inserted and DCSEnablerFromTile are both
        /// true.
        /// </summary>
        private bool _sIM2LinkEnabled = false;

        public bool SIM2LinkEnabled
        {
            get { return _sIM2LinkEnabled; }
            set 
            {
                if (value != _sIM2LinkEnabled)
                {
                    // Same gate and same notification behaviour as SIM1LinkEnabled, reading
                    // Uicc2Inserted instead.
                    _sIM2LinkEnabled = (!DCSEnablerFromTile || !Uicc2Inserted) ? false : value;
                    NotifyPropertyChanged("SIM2LinkEnabled");
                }
            }
        }

        private bool _DCSListPickerEnable = false;

        /// <summary>
        /// Starts false. Uicc1Inserted, Uicc2Inserted and DCSEnablerFromTile all assign it, so its
        /// value reflects whichever of them changed last, filtered by the gate below.
        /// </summary>
        public bool DCSListPickerEnable
        {
            get
            {
                return _DCSListPickerEnable;
            }
            set
            {
                if (value != _DCSListPickerEnable)
                {
                    // All three inputs must allow it. Example: both SIMs inserted with the tile
                    // flag off stores false; setting DCSEnablerFromTile true then passes true, and
                    // the gate keeps it. Removing either SIM passes false, which is always stored.
                    _DCSListPickerEnable = (!Uicc1Inserted || !Uicc2Inserted || !DCSEnablerFromTile) ? false : value;
                    NotifyPropertyChanged("DCSListPickerEnable");   
                }
            }
        }

        /// <summary>
        /// Starts false, so all three gated flags start closed regardless of insertion state.
        /// </summary>
        private bool _DCSEnablerFromTile = false;

        public bool DCSEnablerFromTile
        {
            get { return _DCSEnablerFromTile; }
            set 
            {
                if (value != _DCSEnablerFromTile)
                {
                    // Stored before the three setters below because their gates read
                    // DCSEnablerFromTile and would otherwise see the old value. Turning the flag
                    // off passes false to each and closes all three. Turning it on passes true,
                    // which each gate keeps only if the required SIMs are inserted.
                    _DCSEnablerFromTile = value;
                    SIM1LinkEnabled = _DCSEnablerFromTile;
                    SIM2LinkEnabled = _DCSEnablerFromTile;
                    DCSListPickerEnable = _DCSEnablerFromTile;
                    // Fires only on the change to true. The null check skips the call when no
                    // handler is attached, and turning the flag off never raises the event.
                    if (_DCSEnablerFromTile && StopProgressBarFromTile != null)
                    {
                        StopProgressBarFromTile(this, new EventArgs());
                    }
                    // Raised last, after the gated flags have notified and the event has run.
                    NotifyPropertyChanged("DCSEnablerFromTile");
                }
            }
        }


        #region Constructors
        /// <summary>
        /// Empty, so all initial state comes from the field initializers: gated flags false,
        /// insertion flags false, strings empty, and the lock values at 1.
        /// </summary>
        public CUiccData()
        {
        }
        #endregion
    }
}
