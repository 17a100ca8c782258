/*
 * Lightweight item row for search results: id, title, poster hash, type and Info text.
 */
using System;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.DataAccessObjects
{
	public class ItemSearchType
	{
		public Guid Id { get; set; }
		public string Title { get; set; }
		public string PosterHash { get; set; }
		public string Info { get; set; }
		public ItemType Type { get; set; }
	}
}
