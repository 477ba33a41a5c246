using System;
using System.Windows.Threading;
using NetworkSettingRPCClient;

namespace NetworkSetting
{
	/// <summary>
	/// Drives a home cell search: starts it over RPC, polls its state every second and rotates the
	/// searching text every 10 seconds until camping succeeds, fails or the handle is lost.
	/// </summary>
	internal class SearchManager
	{
		// State checking timer will be in effect for long  as app is open and IsManualSearchOngoing is true
		private DispatcherTimer StateCheckTimer;
		private DispatcherTimer SearchTextChangeTimer;

		private double StateCheckTimerTime = 1;
		// text change timer: text should be changed every 10 sec
		private double SearchTextChangeTimerTime = 10;

		private SearchRetValue SearchResultParam;
		/// <summary>
		/// Counted only by state-check ticks while the phone is not camped and a manual search is
		/// ongoing, so one step equals one StateCheckTimerTime interval.
		/// </summary>
		private int SearchLength { get;  set; } // SearchLength is measured in seconds

		private bool IsManualSearchOngoing { get; set; } 

		public event EventHandler SearchConnectingState;
		public event EventHandler SearchConnectedState;
		public event EventHandler SearchFailedState;
		public event EventHandler ChangeSearchText;

		public SearchManager ()
		{
			IsManualSearchOngoing = false;
			SearchLength = 0;
			// Set the values to invalid
			SearchResultParam.m_SearchState = -1;
			SearchResultParam.m_SearchResult = -1;
			SearchResultParam.m_isCampedStatus = -1;
		}

		public void FemtoCellSearchStart()
		{

			// With no valid RPC handle the call does nothing at all: no event fires and no timer
			// starts.
			if (App.RPCSearch != null && App.RPCSearch.isValidRPCHandle()) {  
				SearchLength = 0; // clean the variable

				// This call when key is pressed
				SearchResultParam = App.RPCSearch.GetSearchStatus ();

				// is camped today?
				if (SearchResultParam.m_isCampedStatus != (byte)EntSdkDllConstant.CS_IsCamped.ENT_CAMPED_YES) {
					IsManualSearchOngoing = true;
					// Any state other than idle, search or camp throws, and the exception leaves
					// this method to the caller.
					switch (SearchResultParam.m_SearchState) { 
					case (byte)EntSearchState.ENT_STATE_IDLE:  
						emit (SearchConnectingState);
						// see RPC Demo: RPCSearch.m_SearchState == 0 case - function letsSearch()
						// if (m_pSearch)->startSearching(); will startSearching
						App.RPCSearch.startSearching ();
						// Each call makes new timers and stops the ones already stored.
						StateCheckTimer = StartNewTimeout ();
						SearchTextChangeTimer = StartSearchingTextChangeTimeout ();
						break;
					case (byte)EntSearchState.ENT_STATE_SEARCH: 
						emit (SearchConnectingState);
						// this case should not be possible happen, but just in case if there is 
						// have searching in progress, do not need start a new search but schedule a new state check
						StateCheckTimer = StartNewTimeout ();
						SearchTextChangeTimer = StartSearchingTextChangeTimeout ();
						break; 
					case (byte)EntSearchState.ENT_STATE_CAMP:
						// close search - since camping is false and State tells us that we are in camped state, 
						// there must have been a not closed search session - close it!
						App.RPCSearch.close ();
						emit (SearchFailedState);
						break; 
					default:
						throw new ArgumentException ("Unknown search status");
					}
				} else {
					// Already camped when the search is asked for, so SearchLength is 0 and
					// analytics logs the under 10 sec bucket.
					SearchIsOver ();
				}
			}		
		}



		// this method executes after StateCheckTimer has ticked
		private void TimeToCheckSearchState (object sender, EventArgs e)
		{ 
			// Note: App.RPCSearch can be null, if so just do not do anything
					
			if (App.RPCSearch != null && App.RPCSearch.isValidRPCHandle()) {
					
				// We have to get status here
				SearchResultParam = App.RPCSearch.GetSearchStatus ();
					
				// is camped still not ok and manual search still ongoing?
				if (SearchResultParam.m_isCampedStatus != (byte)EntSdkDllConstant.CS_IsCamped.ENT_CAMPED_YES && IsManualSearchOngoing) {
					// One tick per second, so SearchLength 45 lands in the 30 to 60 sec bucket.
					SearchLength++;
					switch (SearchResultParam.m_SearchState) {
					case (byte)EntSearchState.ENT_STATE_SEARCH: 
						emit (SearchConnectingState);
						break; // Wait until connection has been established
																	
						// Probably camping is not ok but state says idle, so there has been problem somewhere 
						// must set search manager parameter to false
					case (byte)EntSearchState.ENT_STATE_IDLE: 
						// The timers keep running; on the next tick IsManualSearchOngoing is
						// false, so the else branch calls SearchIsOver and stops them.
						IsManualSearchOngoing = false;
						// we can't know for sure why is not camping yet, the probable
						// case that state is idle could be that user was not entered correct PIN
						break;
					case (byte)EntSearchState.ENT_STATE_CAMP:
						// Make sure that timer is stopped
						if (StateCheckTimer.IsEnabled) {
							StateCheckTimer.Stop (); 
						}
						if (SearchTextChangeTimer.IsEnabled) {
							SearchTextChangeTimer.Stop ();
						}
						// reset the search length
						SearchLength = 0;
						// close search - search should have been succesful so since we are not 
						// camping and in Camped state (weird combination), something must be wrong
						App.RPCSearch.close ();
						emit (SearchFailedState);
						break;
					default:
						throw new ArgumentException ("Unknown search status");
					}
				} else {
					SearchIsOver ();
				}
			}				 
		}

		// Page navigation can redirect main view to this search state 
		// if camping is ongoing, we should present search page and emit SearchingState signal
		public bool RefreshFemtoCellMainView ()
		{
			bool searchEnabled = true;
			if (App.RPCSearch != null && App.RPCSearch.isValidRPCHandle()) {  

				SearchResultParam = App.RPCSearch.GetSearchStatus ();
				// Only a search already running keeps the search button off; in any other state
				// this returns true and the button is enabled.
				if (SearchResultParam.m_SearchState == (byte)EntSearchState.ENT_STATE_SEARCH) {
					emit (SearchConnectingState);
					// Timers start again only when a timer has been made before and no manual
					// search is marked ongoing; the running search is then followed as a new one.
					if (StateCheckTimer != null && !IsManualSearchOngoing) {
						IsManualSearchOngoing = true;
						SearchLength = 0;
						StateCheckTimer = StartNewTimeout (); 
						SearchTextChangeTimer = StartSearchingTextChangeTimeout ();
					}
					searchEnabled = false;
				}
			}
			return searchEnabled;
		}

		private DispatcherTimer StartNewTimeout ()
		{
			if (StateCheckTimer != null) {
				StateCheckTimer.Stop ();
			}
			DispatcherTimer retVal = new DispatcherTimer ();
			retVal.Interval = TimeSpan.FromSeconds (StateCheckTimerTime);

			retVal.Tick += TimeToCheckSearchState;
			retVal.Start ();
			return retVal;	
		}

		private DispatcherTimer StartSearchingTextChangeTimeout()
		{ 
			if (SearchTextChangeTimer != null) {
				SearchTextChangeTimer.Stop ();
			}
			DispatcherTimer retVal = new DispatcherTimer ();
			retVal.Interval = TimeSpan.FromSeconds (SearchTextChangeTimerTime); 
			retVal.Tick += TimeToChangeText;
			retVal.Start ();
			return retVal;
		}

		private void TimeToChangeText(object sender, EventArgs e)
		{
			if (App.RPCSearch != null && App.RPCSearch.isValidRPCHandle()) { 
				SearchResultParam = App.RPCSearch.GetSearchStatus ();

				// Searching ongoing?
				if (SearchResultParam.m_SearchState == (byte)EntSearchState.ENT_STATE_SEARCH) {
					emit (ChangeSearchText);
				}
			} else { 
				// Only this timer stops here; the state-check timer keeps ticking and does nothing
				// while the handle is invalid.
				SearchTextChangeTimer.Stop ();
			}
		}

		// Helper methods  

		private void emit(EventHandler handler)
		{
			// Null when nobody subscribes, so the check avoids a NullReferenceException.
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void SearchIsOver()
		{
			// stop statecheck timer
			if (StateCheckTimer != null && StateCheckTimer.IsEnabled) {
				StateCheckTimer.Stop (); 
			}
			if (SearchTextChangeTimer != null && SearchTextChangeTimer.IsEnabled) {
				SearchTextChangeTimer.Stop ();	
			}
			// Other camping values emit neither event. Only a connection goes to analytics.
			if (SearchResultParam.m_isCampedStatus == (byte)EntSdkDllConstant.CS_IsCamped.ENT_CAMPED_YES) {
				emit (SearchConnectedState);
				// Handle analytics
				ReportToAnalytics ();
			} else if (SearchResultParam.m_isCampedStatus == (byte)EntSdkDllConstant.CS_IsCamped.ENT_CAMPED_NO) {
				emit (SearchFailedState);
			}
		}

		private void ReportToAnalytics()
		{
			// Buckets are half-open: 10 goes to between 10 and 30, 180 to over 3 minutes.
			if (SearchLength < 10) {
				App.AnalyticsDomainLog ("Example Carrier FemtoCell connection succeeded under 10 sec");
			} else if (SearchLength >= 10 && SearchLength < 30) {
				App.AnalyticsDomainLog ("Example Carrier FemtoCell connection succeeded between 10 and 30 sec");
			} else if (SearchLength >= 30 && SearchLength < 60) {
				App.AnalyticsDomainLog ("Example Carrier FemtoCell connection succeeded between 30 and 60 sec");
			} else if (SearchLength >= 60 && SearchLength < 120) {
				App.AnalyticsDomainLog ("Example Carrier FemtoCell connection succeeded between 1 to 2 minutes");
			} else if (SearchLength >= 120 && SearchLength < 180) {
				App.AnalyticsDomainLog ("Example Carrier FemtoCell connection succeeded between 2 to 3 minutes");
			} else if (SearchLength >= 180) {
				App.AnalyticsDomainLog ("Example Carrier FemtoCell connection succeeded in over 3 minutes");
			}  
			// reset search length attribute
			SearchLength = 0;
		}
	}
}
