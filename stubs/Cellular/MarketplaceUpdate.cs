// Stand-in for MarketplaceUpdate, the phone's service-update processor: applies the update that
// the device file marks as pending (service.update=pending) and says whether it applied one.
using System;
using Cellular;

namespace MarketplaceUpdate
{
    public static class ServiceUpdater
    {
        public static bool ProcessServiceUpdates()
        {
            string update = Device.Setting("service.update", "none");
            if (update == "error") throw new InvalidOperationException("Service update failed");
            if (update != "pending") return false;
            Device.Settings["service.update"] = "applied";
            Device.Log("service update applied");
            return true;
        }
    }
}
