/*
 * Holds an app name, a GUID string and an integer call-state value for data binding. Each setter
 * stores the new value and raises a change notification naming its property only when the value
 * differs, so bound views refresh on real changes alone.
 */
using System;

namespace NetworkSetting
{
    public class RegisterModel : ObservableObject
    {
        public RegisterModel()
        {
            
        }

        /// <summary>
        /// Starts as the literal "Empty" rather than an empty string.
        /// </summary>
        private string _appName = "Empty";
        public string AppName
        {
            get
            {
                return _appName;
            }
            set
            {
                // String != compares by content, so assigning an equal string raises no
                // notification.
                if (value != _appName)
                {
                    _appName = value;
                    NotifyPropertyChanged("AppName");
                }
            }
        }
        private string _guid = string.Empty;
        public string Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                if (value != _guid)
                {
                    _guid = value;
                    NotifyPropertyChanged("Guid");
                }
            }
        }

        /// <summary>
        /// Defaults to zero, so first assigning zero raises no notification.
        /// </summary>
        private int _callStates;
        public int CallStates
        {
            get { return _callStates; }
            set
            {
                if (value != _callStates)
                {
                    _callStates = value;
                    NotifyPropertyChanged("CallStates");
                }
            }
        }
    }
}
