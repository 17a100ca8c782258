using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ServiceStack;

namespace Renvetec.Security.Licence
{
    /// <summary>
    /// The licence of a user, as the vendor's licence server issues it: "payload.signature", both in base 64,
    /// the payload being the JSON of a LicenceContent and the signature its RSA-SHA256 signature by the vendor.
    /// Only the vendor holds the private key: this server checks licences, it never makes one.
    /// </summary>
    public class LicenceManager
    {
        private class LicenceContent
        {
            public string Email { get; set; }
            public List<string> Products { get; set; }
            public DateTime Expiration { get; set; }
        }

        // Public key (SubjectPublicKeyInfo, DER in base 64) of the vendor's licence server
        private const string VendorPublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAwNr+ktxluxbr5BHxX2LDrrFaVToCl6/1vhEHGMjvUzHxZkrAI043uDQ16Bkjj00y7LWn+ThWSvvC13LzzEDE8dDAq0shKYyeX3ON/m1xIDqUkIK1srpycrZtvqYSC02MFXHVkIxuJB6qoRNFGU1iQtaWffiia8B4CKw75HfVR71NCADmm49hOdzeK6QHY3riuk5lJ3AUvc/uAZ+opnyO1ALY4kBeANhFwlDqi5eFqtB92recl8rfFt7qgwpxYi2cp+ym+84OSXbuitTBdIvoOM3y1pJTuQMFWcFgG05zSA6UprsTsebFhwJMmbMSyscW1Ki36NIwRt5giODRXJWVvwIDAQAB";

        // Hosts of the vendor that the hosts file of the machine must not redirect
        private static readonly string[] VendorHosts = { "cloud.example", "media-cloud.example", "cloud-storage.example" };

        private List<string> _products = new List<string>();

        public string Licence { get; private set; }

        public bool IsLicenced { get; private set; }

        /// <summary>
        /// False when the hosts file of the machine redirects a host of the vendor (the licence could then be forged)
        /// </summary>
        public static bool IsHostsOk()
        {
            var hostsPath = Environment.OSVersion.Platform == PlatformID.Win32NT
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers", "etc", "hosts")
                : "/etc/hosts";

            // A machine without a hosts file redirects nothing.
            if (!File.Exists(hostsPath))
                return true;

            // Text after '#' is a comment in a hosts file. Any remaining mention of a vendor host
            // counts, even inside a longer host name.
            return !File.ReadAllLines(hostsPath)
                .Select(line => line.Split('#')[0])
                .Any(line => VendorHosts.Any(host => line.IndexOf(host, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// Checks the licence (signature, owner, expiration) and keeps its products
        /// </summary>
        public bool Load(string licence, string email)
        {
            // Reset first, so a refused licence leaves the manager unlicensed with no products,
            // even after an earlier success.
            IsLicenced = false;
            _products = new List<string>();
            if (string.IsNullOrWhiteSpace(licence))
                return false;

            try
            {
                // Base 64 has no '.', so a valid licence has exactly one dot.
                var parts = licence.Trim().Split('.');
                if (parts.Length != 2)
                    return false;

                // Bad base 64 throws FormatException, which is caught below as a refusal.
                var payload = Convert.FromBase64String(parts[0]);
                var signature = Convert.FromBase64String(parts[1]);
                using (var rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(VendorPublicKey), out _);
                    // The signature covers the raw payload bytes, so only a verified payload is
                    // ever parsed.
                    if (!rsa.VerifyData(payload, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                        return false;
                }

                var content = Encoding.UTF8.GetString(payload).FromJson<LicenceContent>();
                // The owner's email is compared without case. A correctly signed licence is still
                // refused once its expiration is before the current UTC time.
                if (content == null
                    || !string.Equals(content.Email, email, StringComparison.OrdinalIgnoreCase)
                    || content.Expiration < DateTime.UtcNow)
                    return false;

                // A licence without a product list is still valid, with no products.
                _products = content.Products ?? new List<string>();
                Licence = licence;
                IsLicenced = true;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        public string[] GetProducts()
        {
            // This returns a copy, so callers can't change the kept list.
            return _products.ToArray();
        }
    }
}
