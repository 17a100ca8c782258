/*
 * Maps the SearchPeople table with only an Id; EF's convention makes a property named Id the key
 * without a Key attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Schema;

namespace Renvetec.Models
{
    [Table("SearchPeople")]
    public class SearchPeople
    {
        public Guid Id { get; set; }
    }
}
