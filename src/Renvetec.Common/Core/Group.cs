using System;
using System.IO;
using Renvetec.Api.Common;
using Renvetec.Common.Const;

namespace Renvetec.Common.Core
{
	/// <summary>
	/// Binary serialization writes fields directly, so Poster and Background round-trip despite
	/// their non-public setters.
	/// </summary>
	[Serializable]
	public class Group
	{
		public Guid ItemId { get; set; }
		public string Path { get; set; }
		public ItemType Type { get; set; }

		public string ScraperId { get; set; }
		public string ScraperName { get; set; }
		public string Title { get; set; }
		public int? Season { get; set; }
		public int? Episode { get; set; }

	    /// <summary>
	    /// Subclasses may set Poster; Background can be set only inside Group.
	    /// </summary>
	    public string Poster { get; protected set; }
	    public string Background { get; private set; }

	    /// <summary>
        /// This constructor must be private. It's setting to public only for binary serialisation reason.
        /// </summary>
        public Group() { }
	}
}
