// Stand-in for NetworkSettingRPCClient, the phone's client for the operator's femtocell
// (microcell) search: a search runs for femtocell.searchtime ms, then ends camped or failed as
// the device file's femtocell setting says.
using System.Diagnostics;
using Cellular;

namespace NetworkSettingRPCClient
{
    public enum UiccSlot { Slot1 = 1, Slot2 = 2 }

    /// <summary>A SIM's PIN lock state as the SIM pages compare it.</summary>
    public enum FemtoCellSimModes { SIM_LOCKED = 1 }

    public enum EntSearchState { ENT_STATE_IDLE, ENT_STATE_SEARCH, ENT_STATE_CAMP }

    public class EntSdkDllConstant
    {
        public enum CS_IsCamped { ENT_CAMPED_NO, ENT_CAMPED_YES }
    }

    public struct SearchRetValue
    {
        public int m_SearchState;
        public int m_SearchResult;
        public int m_isCampedStatus;
    }

    public class ClientWrapper
    {
        bool valid;
        Stopwatch search;

        /// <summary>The client, with a valid handle unless the device file says rpc=fail.</summary>
        public static ClientWrapper InstanceInit()
        {
            return new ClientWrapper { valid = Device.Setting("rpc", "ok") != "fail" };
        }

        public bool isValidRPCHandle() { return valid; }

        public void close()
        {
            valid = false;
            Device.Log("femtocell search client closed");
        }

        public int startSearching()
        {
            search = Stopwatch.StartNew();
            Device.Log("femtocell search started");
            return 0;
        }

        public SearchRetValue GetSearchStatus()
        {
            bool camped = Device.Setting("femtocell", "failed") == "camped";
            SearchRetValue status = new SearchRetValue { m_SearchState = (int)EntSearchState.ENT_STATE_IDLE, m_isCampedStatus = (int)EntSdkDllConstant.CS_IsCamped.ENT_CAMPED_NO };
            if (search == null) return status;
            if (search.ElapsedMilliseconds < int.Parse(Device.Setting("femtocell.searchtime", "2000")))
                status.m_SearchState = (int)EntSearchState.ENT_STATE_SEARCH;
            else if (camped)
            {
                status.m_SearchState = (int)EntSearchState.ENT_STATE_CAMP;
                status.m_isCampedStatus = (int)EntSdkDllConstant.CS_IsCamped.ENT_CAMPED_YES;
            }
            return status;
        }
    }
}
