/*
 * Checks that a licence text matches a signature made for the embedded DSA key. The text is hashed
 * with SHA-1 over its UTF-8 bytes, the Base32 signature is decoded, and the DSA public key
 * verifies the pair. Verify returns false for empty input, for a signature that does not decode to
 * 40 bytes, or on a mismatch, and it turns every exception into a BelrofenLicensingException.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Serilog;

namespace Belrofen.Common.Licensing
{
    public class PublicSignature
    {
        /// <summary>
        /// An XML DSAKeyValue public key. Verify uses it as is because it starts with
        /// &lt;DSAKeyValue&gt;; only a value without that prefix would go through Cipher.decrypt
        /// first.
        /// </summary>
        private const string ENCRYPTED_PUBLIC_KEY = "<DSAKeyValue><P>6fwZraNSeyHtvOVmIBCp3nG1HnLTc5+EfNgHxCDbpiM5HUewv6NvKSRg9ykkih0QJcFMQ0uKhUA64VIKfuNodsAlPUMNPsBbTiwvILrOCO3LYEzCQhghwUwJUby/gHQH77Hqzqs+uZUZBG1MtoycCuJh097x6Y3H6q2rZzxyik8=</P><Q>lcseoaX5mA6BN6rVDRYOmIaraKc=</Q><G>fs0mbzwGURgcHWBTZzLMvMTcObDDc50vWPa/Z/ZZgHRY4vaVZkBh/grsrU7es7p2EzzpBjNPGS3rySTl/prazVaw56qivEYGkU1uUD/MPEbkVbLuLpx0qUr+TMvJ7JaD/XG0WIf6TWmTzAnzLHCFW2KAsGB00dNDO7m2amVCfAw=</G><Y>5jUlLMT95v0pSeVW2ZvaPuUbHd/argWzlq54I9R58/kM9aeUe8JDxVR1UO2y/joPBkR3U4wbHt5meNU5xUBuIJ02oHp5pspyulbnTBEL92merrx6ofvdYDsbv00YCRaoCGu9S/CdIYnwfTISJ32XgV52G636HnPEmC82f9UzHfI=</Y><J>AAAAAY/iemZKLGklF9PDIkg1l08HorZgpnaPJLY7JcDu9wv/JU5G7Lytp7YOhA2kj8fGHZ26eKbIeGBPsEOE7HdWoA38/xTmdv7D+aGiQf4ZtgHKPS5+eWYr7WoZTqQz62oWYHBV2u1jvo3HhYSfAg==</J><Seed>h6/41Fn0zx5x2CLCFt34saanbto=</Seed><PgenCounter>BQ==</PgenCounter></DSAKeyValue>";

        /// <summary>
        /// Verifies the signature of the input file
        /// </summary>
        /// <param name="licenseFileIdentifier">The license file identifier</param>
        /// <param name="data">The licence file text</param>
        /// <param name="formatted_signature">The signature text</param>
        /// <returns>True if the sinature matches, otherwise false</returns>
        public static bool Verify(string licenseFileIdentifier, string data, string formatted_signature)
        {
            // Stays false unless every guard passes and the signature verifies.
            var verifyResult = false;

            try
            {
                if ((data != null) &&
                    (data.Length > 0) &&
                    (formatted_signature != null) &&
                    (formatted_signature.Length > 0))
                {
                    // calculate licence file hash
                    byte[] byte_array = ComputeHash(data);

                    // get public key for verification
                    string verif_key = ENCRYPTED_PUBLIC_KEY;

                    // do we need to decrypt it
                    if (!ENCRYPTED_PUBLIC_KEY.StartsWith("<DSAKeyValue>", StringComparison.OrdinalIgnoreCase))
                    {
                        verif_key = "";

                        // decrypt public key
                        byte[] bytes_verif_key = Cipher.decrypt(LicensingConversions.unformatBytes(ENCRYPTED_PUBLIC_KEY));

                        // Each decrypted byte becomes one char, so the decrypted key is read as
                        // single-byte text.
                        foreach (byte b in bytes_verif_key)
                        {
                            verif_key += (char)b;
                        }
                    }
                    else
                    {
                        string encryptedText = LicensingConversions.convertToBase32(Cipher.encrypt(new UTF8Encoding().GetBytes(ENCRYPTED_PUBLIC_KEY)));
                    }

                    // convert public key into a DSAParameters structure
                    var dsaCryptoServiceProvider = new DSACryptoServiceProvider();
                    dsaCryptoServiceProvider.FromXmlString(verif_key);

                    // create Dsa deformatter with the right hash alg
                    var dsaSignatureDeformatter = new DSASignatureDeformatter(dsaCryptoServiceProvider);
                    // The deformatter must use the same algorithm as ComputeHash, whose SHA-1
                    // output is 20 bytes.
                    dsaSignatureDeformatter.SetHashAlgorithm("SHA1");

                    // convert signature from base 32
                    byte[] bytes = LicensingConversions.convertFromBase32(LicensingConversions.unformat(formatted_signature));

                    // A DSA signature over SHA-1 is the two 20-byte values r and s, 40 bytes in
                    // all; any other length is treated as a failed check rather than passed to the
                    // deformatter.
                    if (bytes.Length == 40)
                    {
                        verifyResult = dsaSignatureDeformatter.VerifySignature(byte_array, bytes);
                    }
                }
            }
            catch (CryptographicException ex)
            {
                Log.Debug(ex, "A problem occured with a cryptographic function while processing the Licence file");

                throw new BelrofenLicensingException("A problem occured with a cryptographic function while processing the Licence file", ex);
            }
            catch (Exception ex)
            {
                // The general handler follows the cryptographic one so the more specific type
                // matches first. Both rethrow, so a malformed key or signature reaches the caller
                // as an exception rather than false.
                Log.Debug(ex, "A problem occured occured while processing the Licence file");

                throw new BelrofenLicensingException("A problem occured with a cryptographic function while processing the Licence file", ex);
            }

            if (verifyResult)
            {
                Log.Debug("Product licence file ({LicenseFileIdentifier}) verification was successful", licenseFileIdentifier);
            }
            else
            {
                // A failed check is logged at information level, above the debug level used for
                // success.
                Log.Information("Product licence file ({LicenseFileIdentifier}) verification failed", licenseFileIdentifier);
            }

            return verifyResult;
        }

        /// <summary>
        /// Computes the hash of the input data
        /// </summary>
        /// <param name="data">The data to hash</param>
        /// <returns>The hash bytes</returns>
        public static byte[] ComputeHash(string data)
        {
            // calculate licence file hash
            byte[] licenceData = new UTF8Encoding().GetBytes(data);
            // Hashes the UTF-8 bytes of the text, so the same characters always give the same
            // 20-byte digest, which Verify then checks against the signature.
            var hashAlgorithm = SHA1.Create();
            return hashAlgorithm.ComputeHash(licenceData);
        }
    }
}
