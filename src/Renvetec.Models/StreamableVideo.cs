/*
 * Maps the StreamableVideo table with only an Id and compares instances by that Id, so hash sets
 * and Distinct treat two objects with the same Id as one.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Schema;

namespace Renvetec.Models
{
    [Table("StreamableVideo")]
    public class StreamableVideo :  IEquatable<StreamableVideo>
    {
        public Guid Id { get; set; }

        public bool Equals(StreamableVideo other)
        {
            // Null is never equal; Equals(object) routes here, so any object that is not a
            // StreamableVideo compares unequal.
            return other != null && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StreamableVideo);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
