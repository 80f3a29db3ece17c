/*
 * Holds a user account as a database entity and handles its password: SetNewPassword derives a
 * PBKDF2 HMAC-SHA256 hash from a fresh random salt and stores both as Base64 strings. TestPassword
 * repeats the derivation with the stored salt and compares the strings. SetNewPassword must run
 * before TestPassword, since TestPassword decodes PasswordSalt.
 */
using Microsoft.AspNetCore.Cryptography.KeyDerivation;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Cryptography;

namespace Seltefen.Base.Models.DB
{
    public class AuthUser : BaseEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AuthUserID { get; set; }

        [Required]
        public string Username { get; set; }
        /// <summary>
        /// The plain-text password input is not stored in the database, and validation needs 6 to
        /// 100 characters.
        /// </summary>
        [NotMapped]
        [StringLength(100, ErrorMessage = "The {0} must be at least {2} and at max {1} characters long.", MinimumLength = 6)]
        [DataType(DataType.Password)]
        public string PasswordClean { get; set; }
        /// <summary>
        /// Validation passes only when this equals PasswordClean.
        /// </summary>
        [NotMapped]
        [Compare(nameof(PasswordClean), ErrorMessage = "The password and confirmation password do not match.")]
        [DataType(DataType.Password)]
        public string PasswordCleanRepeat { get; set; }
        [Required]
        public string PasswordHash { get; set; }
        [Required]
        public string PasswordSalt { get; set; }
        public DateTimeOffset PasswordLastUpdate { get; set; }
        public AuthUserStatus State { get; set; }
        public AuthRole Role { get; set; }

        public bool IsInitial { get; set; }
        public bool DenyCloudAccess { get; set; }


        public string PushTokenEncrypted { get; set; }
        public string PushTokenDevice { get; set; }
        public DateTimeOffset? PushTokenLastUpdate { get; set; }

        public string Fullname { get; set; } = "";
        public string Email { get; set; } = "";

        public void SetNewPassword(string password)
        {
            // Null, empty or whitespace-only input throws before any field changes, so the stored
            // hash and timestamp stay as they were.
            if (string.IsNullOrWhiteSpace(password))
            {
                throw new Exception("No password set!");
            }

            PasswordLastUpdate = DateTimeOffset.UtcNow;
            byte[] salt = new byte[128 / 8]; // Generate a 128-bit salt using a cryptographically strong random sequence of nonzero values
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetNonZeroBytes(salt);
            }

            // derive a 256-bit subkey (use HMACSHA256 with 10,000 iterations)
            string pwHash = Convert.ToBase64String(KeyDerivation.Pbkdf2(password: password, salt: salt,
                prf: KeyDerivationPrf.HMACSHA256, iterationCount: 10000, numBytesRequested: 256 / 8));

            // The 32-byte hash becomes a 44-character Base64 string and the 16-byte salt becomes
            // 24 characters.
            PasswordHash = pwHash;
            PasswordSalt = Convert.ToBase64String(salt);
        }

        /// <summary>
        /// Returns true only on an exact match. The PRF, the iteration count and the output length
        /// must stay the same as in SetNewPassword, or every check fails. A null PasswordSalt makes
        /// Convert.FromBase64String throw.
        /// </summary>
        public bool TestPassword(string passwordClear)
        {
            string pwHash = Convert.ToBase64String(KeyDerivation.Pbkdf2(password: passwordClear, salt: Convert.FromBase64String(PasswordSalt),
                prf: KeyDerivationPrf.HMACSHA256, iterationCount: 10000, numBytesRequested: 256 / 8));
            return pwHash == PasswordHash;
        }
    }
}
