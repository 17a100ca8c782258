/*
 * States of a streaming segment: none, existing or pending.
 */
namespace Renvetec.BusinessLayer.StreamingServer
{
    public enum SegmentState
    {
        None,
        Exist,
        Pending
    }
}
