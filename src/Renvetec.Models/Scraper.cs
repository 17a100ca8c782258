/*
 * Maps the Scraper table: for an item, a scraper name and that scraper's id; ItemId references
 * Items through TriggerOnDeleteCascade.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Schema;

namespace Renvetec.Models
{
    [Table("Scraper")]
    public class Scraper
    {
        [Key]
        public Guid Id { get; set; }
        [TriggerOnDeleteCascade(typeof(Item))]
        public Guid ItemId { get; set; }
        public string ScraperName { get; set; }
        public string ScraperId { get; set; }
    }
}
