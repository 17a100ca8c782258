/*
 * Pairs an item id with an error message, a sync time and a caption.
 */
using System;

namespace Renvetec.DataAccessLayer.DataAccessObjects
{
    public class ItemWithError
    {
        public Guid Id { get; set; }

        public String Error { get; set; }

        public DateTime SyncDate { get; set; }

        public String Caption { get; set; }
    }
}
