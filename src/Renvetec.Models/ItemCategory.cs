/*
 * Join rows between items and categories. Both foreign keys carry TriggerOnDeleteCascade, which
 * records the referenced table (Items or Categories) and its key (Id).
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Schema;

namespace Renvetec.Models
{
    [Table("ItemCategories")]
    public class ItemCategory
    {
        [Key]
        public Guid Id { get; set; }

        
        [TriggerOnDeleteCascade(typeof(Item))]
        public Guid ItemId { get; set; }

        [TriggerOnDeleteCascade(typeof(Category))]
        public Guid CategoryId { get; set; }
    }
}
