using System;

namespace Renvetec.DataAccessLayer
{
    /// <summary>
    /// Specific model of group only for save and load in database
    /// </summary>
    public class Group
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Nothing here checks Title, so callers must allow null.
        /// </summary>
        public string Title { get; set; }
    }
}
