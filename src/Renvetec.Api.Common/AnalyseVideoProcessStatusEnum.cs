/*
 * Three states of a video analysis process: None (0), Analyzing and Terminated.
 */
namespace Renvetec.Api.Common
{
    public enum AnalyseVideoProcessStatusEnum
    {
        None,
        Analyzing,
        Terminated
    }
}
