/*
 * Same columns as Item through AbstractItem, mapped to the ListNextView table.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{
    [Table("ListNextView")]
    public class ItemFromNextView : AbstractItem { }
}
