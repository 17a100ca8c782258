/*
 * IResult that returns a Key Guid, an array of CollectionInfo entries, the ErrorCode, and two
 * string arrays, Products and DiskConnectMigrate. The arrays are null unless filled.
 */
using System;

namespace Renvetec.Api.Common.Results
{
    public class AuthResult : IResult
    {
        #region IResult Members
        /// <summary>
        /// Its AuthKey
        /// </summary>
        public Guid Key
        {
            get;
            set;
        }

        /// <summary>
        /// Each entry's ToString gives its Alias.
        /// </summary>
        public CollectionInfo[] CollectionInfos
        {
            get;
            set;
        }

        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        public string[] Products
        {
            get;
            set;
        }

        public string[] DiskConnectMigrate
        {
            get;
            set;
        }
        #endregion
    }
}
