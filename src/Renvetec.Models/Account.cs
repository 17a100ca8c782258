/*
 * Maps the Accounts table; CreateAccount stores the email lowercased with the invariant culture.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{
    [Table("Accounts")]
    public class Account
    {
        [Key]
        public Guid Id { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// ToLowerInvariant is called on the email, so a null email throws here; "ABC" is stored as
        /// "abc".
        /// </summary>
        public static Account CreateAccount(Guid id, string email)
        {
            return new Account
            {
                Id = id,
                Email = email.ToLowerInvariant()
            };
        }
    }
}
