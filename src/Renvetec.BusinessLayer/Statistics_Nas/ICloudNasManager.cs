/*
 * Gets a list of statistics objects for the user identified by an auth key.
 */
using System.Collections.Generic;
using Renvetec.Api.Common.NAS;

namespace Renvetec.BusinessLayer.Statistics_Nas
{
    public interface ICloudNasManager
    {
        List<StatisticsObject> GetStatWithToken(System.Guid authKey);
    }
}
