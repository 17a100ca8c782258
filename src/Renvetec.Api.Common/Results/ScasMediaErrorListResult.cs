/*
 * IResult returning a List of MediaScas entries, the same element type
 * RemoveListOfMediaScasErrorRequest carries.
 */
using System.Collections.Generic;

namespace Renvetec.Api.Common.Results
{
    public class ScasMediaErrorListResult : IResult
    {
        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        public List<MediaScas> MediaScasErrors { get; set; }
    }
}
