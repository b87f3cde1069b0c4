/*
 * Tests that licence records and the licensing manager refuse licences that lack a vendor
 * signature, carry a checksum that does not verify, or hold an activation code for another
 * machine, while still reading their features. ActivationCodeFor makes an activation code for a
 * MAC. LicenceText puts that code at the head of a few feature lines and can add a Checksum line
 * that has the shape of a signature. Record parses such a text against a one-entry MAC list. The
 * manager test writes a licence file into a temporary folder, loads it, checks that no feature is
 * granted, generates and decodes an activation code, and then removes the file.
 */
using System.Collections.ObjectModel;
using Belrofen.Common.Licensing;

namespace Belrofen.Common.Tests
{
    public class LicensingTests
    {
        /// <summary>
        /// The only address in Macs, so a record built by Record treats it as this machine; a
        /// licence made for any other MAC fails on its activation code.
        /// </summary>
        private const string ThisMac = "02-FC-00-00-00-01";
        private static readonly ReadOnlyCollection<string> Macs = new List<string> { ThisMac }.AsReadOnly();
        private static readonly ReadOnlyCollection<string> NoChecksums = new List<string>().AsReadOnly();

        private static string ActivationCodeFor(string mac)
        {
            // The assert sits inside the helper so that a failed encode fails the test at once
            // instead of handing back an unusable code.
            Assert.True(ActivationCodeHelper.CreateActivationCodeWithText(LicenseType.DCE, "Test customer", mac, out var code));
            return code;
        }

        /// <summary>A licence text for the MAC, signed with 40 bytes that are not the vendor's signature.</summary>
        private static string LicenceText(string mac, bool withChecksum = true)
        {
            // One keyword per line, with a value after a space where the feature takes one, and
            // DemoConnector a bare flag. Record_RefusesMalformedText edits these exact lines with
            // string Replace, so rewording them silently weakens that test.
            var lines = new List<string>
            {
                "ActivationCode " + ActivationCodeFor(mac),
                "Description Test licence",
                "DemoConnector",
                "RoomAnalytics 25",
                "Expires 20991231",
            };
            if (withChecksum)
            {
                // format returns dash-separated groups; the Split and Join put them on the
                // Checksum line separated by spaces instead.
                var signature = LicensingConversions.format(LicensingConversions.convertToBase32(new byte[40]));
                lines.Add("Checksum " + string.Join(" ", signature.Split('-')));
            }
            // The trailing newline lets a test append a whole extra line, as
            // Record_RefusesMalformedText does with "DemoConnector\n".
            return string.Join("\n", lines) + "\n";
        }

        /// <summary>
        /// Every record is checked against Macs, so only ThisMac counts as the local machine.
        /// </summary>
        private static LicenseRecord Record(string text) => new LicenseRecord(text, Macs, DateTime.Now, 1, NoChecksums);

        [Fact]
        public void Record_RefusesUnsignedTamperedAndOtherMachineLicences()
        {
            // With no Checksum line the text is refused as invalid content, a different code from
            // a checksum that is present but does not verify.
            var unsigned = Record(LicenceText(ThisMac, withChecksum: false));
            Assert.False(unsigned.IsValid);
            Assert.Equal(LicenseErrorCode.contentInvalid, unsigned.ErrorCode);

            var tampered = Record(LicenceText(ThisMac));
            Assert.False(tampered.IsValid);
            Assert.Equal(LicenseErrorCode.checksumError, tampered.ErrorCode);
            Assert.False(string.IsNullOrEmpty(tampered.ErrorMessage));
            // The features are read, so the licence page can show what the file claims.
            Assert.Equal(25, tampered.GetLicensedFeature(LicenseProperty.RoomAnalytics).IntValue);

            // This text carries the same non-verifying checksum, yet the code reported is
            // activationCodeError, so a foreign activation code takes precedence over the checksum
            // failure.
            var otherMachine = Record(LicenceText("0A-0B-0C-0D-0E-0F"));
            Assert.False(otherMachine.IsValid);
            Assert.Equal(LicenseErrorCode.activationCodeError, otherMachine.ErrorCode);
        }

        [Fact]
        public void Record_RefusesMalformedText()
        {
            // Empty text counts as a parse failure, not as content with missing lines.
            Assert.Equal(LicenseErrorCode.parseContent, Record("").ErrorCode);
            // A flag given a value, and a number that is not one.
            Assert.Equal(LicenseErrorCode.parseContent, Record(LicenceText(ThisMac).Replace("DemoConnector", "DemoConnector yes")).ErrorCode);
            Assert.Equal(LicenseErrorCode.parseContent, Record(LicenceText(ThisMac).Replace("RoomAnalytics 25", "RoomAnalytics many")).ErrorCode);
            // A repeated flag parses line by line but fails the content check, so it gives
            // contentInvalid rather than parseContent.
            Assert.Equal(LicenseErrorCode.contentInvalid, Record(LicenceText(ThisMac) + "DemoConnector\n").ErrorCode);
        }

        [Fact]
        public void Manager_GrantsNothingFromAnUnsignedLicenceAndMakesActivationCodes()
        {
            // A unique folder per run; the finally block deletes it even when an assert fails.
            var folder = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid());
            try
            {
                // A real adapter address is used because the manager binds licences to this
                // machine's own MACs. With no adapter the test returns early and passes without
                // checking anything.
                var mac = NetUtils.GetAllAvailableMacAddresses().FirstOrDefault();
                if (mac == null)
                {
                    return; // the manager needs a network adapter to bind licences to
                }

                Directory.CreateDirectory(folder);
                var shortMac = mac.Replace("-", "");
                // The file name carries the MAC without dashes; Remove(1) below deletes this file.
                File.WriteAllText(Path.Combine(folder, $"dce.{shortMac}.1.license"), LicenceText(mac));

                var manager = new BelrofenLicensingManagerImplementation(folder);
                // The refused licence is still listed, so the licence page can show it even though
                // it grants nothing.
                Assert.Single(manager.AllLicenses);
                Assert.False(manager.AllLicenses[0].IsValid);
                Assert.False(manager.IsFeatureLicensed(LicenseProperty.DemoConnector));
                Assert.False(LicenceHelper.IsFeatureLicensed(LicenseProperty.Analytics, manager));
                Assert.Null(manager.GetLicensedFeature(LicenseProperty.RoomAnalytics));

                // Adding a refused text throws and writes no second file; the folder still holds
                // only the original one.
                Assert.Throws<LicenceInvalidException>(() => manager.Add(LicenceText(mac), false));
                Assert.Single(Directory.GetFiles(folder, "*.license"));

                // The activation code sent to the vendor names this machine and the customer text.
                var code = manager.GenerateActivationCode("Test customer");
                Assert.Equal(code, manager.GetActivationCode());
                Assert.True(ActivationCodeHelper.DecodeActivationCodeWithText(code, out _, out var type, out var text, out var hardwareId));
                Assert.Equal(LicenseType.DCE, type);
                Assert.Equal("Test customer", text);
                // The decoded hardware id is the MAC with its dashes removed.
                Assert.Equal(shortMac, hardwareId);

                // The unloadable file can still be removed.
                manager.Remove(1);
                // Remove takes effect on both the in-memory list and the folder.
                Assert.Empty(manager.AllLicenses);
                Assert.Empty(Directory.GetFiles(folder, "*.license"));
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
