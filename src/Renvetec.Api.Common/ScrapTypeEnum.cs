/*
 * Scrape triggers: AutoScan, ManualScrap, ScrapToEmpty and ScrapTvShow, valued 0 to 3.
 */
namespace Renvetec.Api.Common
{
    public enum ScrapTypeEnum
    {
        AutoScan,
        ManualScrap,
        ScrapToEmpty,
        ScrapTvShow,
    }
}
