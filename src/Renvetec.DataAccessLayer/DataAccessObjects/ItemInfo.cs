/*
 * Flat record for one catalogue item: title, seen state, type, optional rating, actors and
 * directors as plain strings, path, support, creation and modification times, poster hash and a
 * disabled flag.
 */
using System;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.DataAccessObjects
{
	public class ItemInfo
	{
		public Guid Id { get; set; }
		public string Title { get; set; }
		public SeenState SeenState { get; set; }
		public ItemType Type { get; set; }
		public int? Rating { get; set; }
		public string Actors { get; set; }
		public string Directors { get; set; }
		public string Path { get; set; }
		public string Support { get; set; }
		public DateTime Creation { get; set; }
		public DateTime Modification { get; set; }

		#region ToManyRelations
        
        public string PosterHash { get; set; }
  
        #endregion


	    /// <summary>
	    /// Nullable, so null is a third state distinct from false.
	    /// </summary>
	    public bool? IsDisabled { get; set; }
	}
}
