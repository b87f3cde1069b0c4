/*
 * Builds and reads activation codes from a byte layout of a version byte, a license type byte and
 * two zero bytes, then either a gzip-compressed customer name or a four-byte serial number, then
 * six hardware id bytes. Creating fills the layout, runs Cipher.encrypt, converts the result to
 * Base32 and applies LicensingConversions.format. Decoding runs unformat, convertFromBase32 and
 * Cipher.decrypt, then reads the fields by position. The two static version fields set which
 * version byte each writer emits and each decoder accepts, and the file helpers store or read a
 * code as the first line of a text file.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using Serilog;

namespace Belrofen.Common.Licensing
{
	public sealed class ActivationCodeHelper
	{
		/// <summary>
		/// Writers put these values in the first byte and the matching decoder rejects any other
		/// value, so changing one makes codes created before the change stop decoding.
		/// </summary>
		public static LicenseVersion LICENSE_VERSION_FOR_SERIAL_NUMBER = LicenseVersion.version3;
	 	public static LicenseVersion LICENSE_VERSION_FOR_TEXT_STRING   = LicenseVersion.version4;

		private ActivationCodeHelper()
		{}

		/// <summary>
		/// Creates or overwrites the file with the code and a line break; the four caught exception
		/// types are logged and rethrown as BelrofenLicensingException, while other exceptions pass
		/// through.
		/// </summary>
		public static void WriteActivationCode(string activation_code, string filename)
		{
			try
			{
				Log.Debug("Writing activation code file: {Filename}", filename);

				using (StreamWriter sw = new StreamWriter(filename))
				{
					sw.WriteLine(activation_code);
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				Log.Error(ex, "Unable to write ActivationCode file: {Filename}", filename);

				throw new BelrofenLicensingException("Unable to write ActivationCode file", ex);
			}
			catch (ArgumentException ex)
			{
				Log.Error(ex, "Unable to write ActivationCode file: {Filename}", filename);

				throw new BelrofenLicensingException("Unable to write ActivationCode file", ex);
			}
			catch (DirectoryNotFoundException ex)
			{
				Log.Error(ex, "Unable to write ActivationCode file: {Filename}", filename);

				throw new BelrofenLicensingException("Unable to write ActivationCode file", ex);
			}
			catch (IOException ex)
			{
				Log.Error(ex, "Unable to write ActivationCode file: {Filename}", filename);

				throw new BelrofenLicensingException("Unable to write ActivationCode file", ex);
			}
		}

		/// <summary>
		/// Returns the first line, trimmed. An empty file yields an empty string, and so does any
		/// caught error after it is logged, including a missing file, since FileNotFoundException
		/// is an IOException.
		/// </summary>
		public static string GetActivationCode(string filename)
		{
			try
			{
				Log.Debug("Reading activation code file: {Filename}", filename);

				using (StreamReader sr = new StreamReader(File.OpenRead(filename)))
				{
					string activation_code = sr.ReadLine();

					if (activation_code != null)
					{
						return activation_code.Trim();
					}
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				Log.Error(ex, "Unable to read ActivationCode file: {Filename}", filename);
			}
			catch (ArgumentException ex)
			{
				Log.Error(ex, "Unable to read ActivationCode file: {Filename}", filename);
			}
			catch (DirectoryNotFoundException ex)
			{
				Log.Error(ex, "Unable to read ActivationCode file: {Filename}", filename);
			}
			catch (IOException ex)
			{
				Log.Error(ex, "Unable to read activation code file: {Filename}", filename);
			}

			return "";
		}

		private static byte[] CompressText(string text)
		{
			using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)))
			{
				using (MemoryStream output = new MemoryStream())
				{
					using (GZipStream gz = new GZipStream(output, CompressionMode.Compress))
					{
						ms.CopyTo(gz);
					}

					// ToArray runs after the GZipStream is disposed, because disposing it writes
					// the final block and the gzip trailer; ToArray still works on a closed
					// MemoryStream.
					return output.ToArray();
				}
			}
		}

		/// <summary>
		/// Reverses CompressText; bytes that are not valid gzip data make GZipStream throw.
		/// </summary>
		private static string UncompressText(byte[] bytes)
		{
			using (MemoryStream ms = new MemoryStream(bytes))
			{
				using (MemoryStream output = new MemoryStream())
				{
					using (GZipStream gz = new GZipStream(ms, CompressionMode.Decompress))
					{
						gz.CopyTo(output);
					}

					return Encoding.UTF8.GetString(output.ToArray());
				}
			}
		}

		public static bool CreateActivationCodeWithText(LicenseType licenseType, string customer_name, string hardware_id,
			out string activation_code)
		{
			LicenseVersion version = LICENSE_VERSION_FOR_TEXT_STRING;
			Log.Debug("Creating ActivationCode with text. {Version}, {HardwareId}, {Text}", version.ToString(), hardware_id, customer_name);

			byte[] compressedText = CompressText(customer_name);
			// 4 header bytes, then the compressed name, then 6 hardware bytes; the array starts
			// zeroed, so a hardware id with fewer than 12 hex digits leaves the trailing bytes at
			// 0.
			byte[] byte_array = new byte[ 4 + compressedText.Length + 6 ];
			int  i = 0;

			// version                  [in 1 byte]
			byte_array[i++] = Convert.ToByte(version, CultureInfo.InvariantCulture);

			// license type             [in 1 byte]
			byte_array[i++] = Convert.ToByte(licenseType, CultureInfo.InvariantCulture);

			// future license parameter [in 2 empty bytes]
			byte_array[i++] = 0;
			byte_array[i++] = 0;
			Array.Copy(compressedText, 0, byte_array, i, compressedText.Length);
			i += compressedText.Length;

			// hardware_id addresses    [in 6 bytes]
			string hex_digit = "";
			string lowered   = hardware_id.ToLower(CultureInfo.InvariantCulture);

			// Only hex digits are kept, so separators like '-' or ':' are skipped, and each
			// completed pair becomes one byte: "00-1A-2B-3C-4D-5E" gives 0x00 0x1A 0x2B 0x3C 0x4D
			// 0x5E, and an odd final digit is dropped.
			for (int i_digit = 0 ; i_digit < lowered.Length ; i_digit++)
			{
				char digit = lowered[i_digit];

				if ("1234567890abcdef".IndexOf(digit, 0) != -1)
				{
					hex_digit += digit.ToString();
				}

				if (hex_digit.Length == 2)
				{
					byte_array[i++] = byte.Parse(hex_digit, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					hex_digit = "";
				}
			}

			// encrypt
			byte[] encrypted_byte_array = Cipher.encrypt(byte_array);

			activation_code             = LicensingConversions.convertToBase32(encrypted_byte_array);

			activation_code             = LicensingConversions.format(activation_code);

			Log.Debug("ActivationCode: {ActivationCode}", activation_code);

			// Always returns true; no path reports failure through the return value.
			return true;
		}

		/// <summary>
		/// Every out value starts as unknown or empty. Returns true only when the version byte
		/// equals LICENSE_VERSION_FOR_TEXT_STRING, the type is NSM or DCE and the six hardware
		/// bytes are present, though version and type may already be set on a false result.
		/// </summary>
		public static bool DecodeActivationCodeWithText(string activation_code, out LicenseVersion version,
			out LicenseType type, out string customer_name, out string hardware_id)
		{
			version = LicenseVersion.unknown;
			type    = LicenseType.unknown;
			customer_name = string.Empty;
			hardware_id      = "";

			bool ret           = false;
			uint byte_position = 0;

			activation_code = LicensingConversions.unformat(activation_code);

			if (string.IsNullOrEmpty(activation_code))
			{
				return false;
			}

			byte[] encrypted_byte_array = LicensingConversions.convertFromBase32(activation_code);

			if (encrypted_byte_array != null)
			{
				byte[] byte_array = Cipher.decrypt(encrypted_byte_array);

				// Enum.Parse on the numeric string accepts any byte value, even one with no named
				// member, so the comparisons below, not the parse, reject unknown versions and
				// types.
				if ((byte_array != null) &&
				    (byte_array.Length >= 2))
				{
					// get license version		[1 byte version + 1 byte license type]
					version = (LicenseVersion)Enum.Parse(typeof(LicenseVersion), Convert.ToString(byte_array[0], CultureInfo.InvariantCulture));

					if (Convert.ToByte(version, CultureInfo.InvariantCulture) == Convert.ToByte(LICENSE_VERSION_FOR_TEXT_STRING, CultureInfo.InvariantCulture))
					{
						byte_position++;

						// get license type			[1 byte]
						type = (LicenseType)Enum.Parse(typeof(LicenseType), Convert.ToString(byte_array[1], CultureInfo.InvariantCulture));

						if (type == LicenseType.NSM || type == LicenseType.DCE)
						{
							byte_position++;

							// future license params	[2 bytes]
							byte_position += 2;

							// customer name
							if (byte_array.Length - byte_position >= 7)
							{
								// The guard above requires at least one name byte plus six
								// hardware bytes. The name is everything between the 4-byte header
								// and the last 6 bytes, so 40 decrypted bytes give 40 - 4 - 6 = 30
								// name bytes at indices 4 to 33.
								long textLength = byte_array.Length - byte_position - 6;
								byte[] bytesToUncompress = new byte[textLength];
								Array.Copy(byte_array, byte_position, bytesToUncompress, 0, textLength);
								customer_name = UncompressText(bytesToUncompress);
								byte_position += (uint)textLength;
							}

							// mac address			[6 bytes]
							if (byte_array.Length - byte_position >= 6)
							{
								string hardware_id_buffer = "";

								for (int i_hex = 0 ; i_hex < 6 ; i_hex++)
								{
									// Each byte becomes two uppercase hex digits with no
									// separators, so the id reads back as e.g. "001A2B3C4D5E"
									// whatever form was passed in.
									hardware_id_buffer += byte_array[byte_position + i_hex].ToString("X2", CultureInfo.InvariantCulture);
								}

								hardware_id = hardware_id_buffer;
								ret            = true;
							}
						}
					}
				}
			}

			return ret;
		}

		public static bool CreateActivationCodeWithSerialNumber(LicenseType licenseType, int serial_number, string hardware_id,
			out string activation_code)
		{
			LicenseVersion version = LICENSE_VERSION_FOR_SERIAL_NUMBER;
			Log.Debug("Creating ActivationCode with serial number. {Version}, {HardwareId}, {Serial}", version.ToString(), hardware_id, serial_number);

			// Fixed 14 bytes: 4 header bytes, 4 serial number bytes and 6 hardware bytes packed
			// the same way as in the text variant.
			byte[] byte_array = new byte[4 + 4 + 6];
			int    i          = 0;

			// version                  [in 1 byte]
			byte_array[i++] = Convert.ToByte(version, CultureInfo.InvariantCulture);

			// license type             [in 1 byte]
			byte_array[i++] = Convert.ToByte(licenseType, CultureInfo.InvariantCulture);

			// future license parameter [in 2 empty bytes]
			byte_array[i++] = 0;
			byte_array[i++] = 0;

			// serial_number            [in 4 bytes]
			byte_array[i++] = Convert.ToByte((serial_number) & 0xFF);
			// Together with the byte before it, stores the serial lowest byte first: 0x01020304
			// becomes 04 03 02 01. Masking with 0xFF keeps each value in 0..255, so negative
			// serials also convert.
			byte_array[i++] = Convert.ToByte((serial_number >> 8) & 0xFF);
			byte_array[i++] = Convert.ToByte((serial_number >> 16) & 0xFF);
			byte_array[i++] = Convert.ToByte((serial_number >> 24) & 0xFF);

			// hardware_id addresses    [in 6 bytes]
			string hex_digit = "";
			string lowered   = hardware_id.ToLower(CultureInfo.InvariantCulture);

			for (int i_digit = 0 ; i_digit < lowered.Length ; i_digit++)
			{
				char digit = lowered[i_digit];

				if ("1234567890abcdef".IndexOf(digit, 0) != -1)
				{
					hex_digit += digit.ToString();
				}

				if (hex_digit.Length == 2)
				{
					byte_array[i++] = byte.Parse(hex_digit, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					hex_digit = "";
				}
			}

			// encrypt
			byte[] encrypted_byte_array = Cipher.encrypt(byte_array);

			activation_code             = LicensingConversions.convertToBase32(encrypted_byte_array);

			activation_code             = LicensingConversions.format(activation_code);

			Log.Debug("ActivationCode: {ActivationCode}", activation_code);

			return true;
		}

		/// <summary>
		/// Mirrors the text decoder's checks, but against LICENSE_VERSION_FOR_SERIAL_NUMBER. If the
		/// serial bytes are present but the hardware bytes are not, serial_number is set yet the
		/// method returns false.
		/// </summary>
		public static bool DecodeActivationCodeWithSerialNumber(string activation_code, out LicenseVersion version,
			out LicenseType type, out int serial_number, out string hardware_id)
		{
			version       = LicenseVersion.unknown;
			type          = LicenseType.unknown;
			serial_number = 0;
			hardware_id      = "";

			bool ret           = false;
			uint byte_position = 0;

			activation_code = LicensingConversions.unformat(activation_code);

			if (string.IsNullOrEmpty(activation_code))
			{
				return false;
			}

			byte[] encrypted_byte_array = LicensingConversions.convertFromBase32(activation_code);

			if (encrypted_byte_array != null)
			{
				byte[] byte_array = Cipher.decrypt(encrypted_byte_array);

				if ((byte_array != null) &&
				    (byte_array.Length >= 2))
				{
					// get license version		[1 byte version + 1 byte license type]
					version = (LicenseVersion)Enum.Parse(typeof(LicenseVersion), Convert.ToString(byte_array[0], CultureInfo.InvariantCulture));

					if (Convert.ToByte(version, CultureInfo.InvariantCulture) == Convert.ToByte(LICENSE_VERSION_FOR_SERIAL_NUMBER, CultureInfo.InvariantCulture))
					{
						byte_position++;

						// get license type			[1 byte]
						type = (LicenseType)Enum.Parse(typeof(LicenseType), Convert.ToString(byte_array[1], CultureInfo.InvariantCulture));

						if (type == LicenseType.NSM || type == LicenseType.DCE)
						{
							byte_position++;

							// future license params	[2 bytes]
							byte_position += 2;

							// serial_number			[4 bytes]
							if (byte_array.Length - byte_position >= 4)
							{
								int loc_serial_number = 0;

								for (int i_hex = 0 ; i_hex < 4 ; i_hex++)
								{
									loc_serial_number <<= 8;
									// Reads from the highest stored byte down, shifting left each
									// step: 04 03 02 01 builds 0x01, 0x0102, 0x010203, then
									// 0x01020304. In the default unchecked context a top byte of
									// 0x80 or more wraps into the sign bit, so negative serials
									// round-trip.
									loc_serial_number += byte_array[byte_position + 3 - i_hex];
								}

								serial_number = loc_serial_number;
								byte_position += 4;
							}

							// mac address			[6 bytes]
							if (byte_array.Length - byte_position >= 6)
							{
								string hardware_id_buffer = "";

								for (int i_hex = 0 ; i_hex < 6 ; i_hex++)
								{
									hardware_id_buffer += byte_array[byte_position + i_hex].ToString("X2", CultureInfo.InvariantCulture);
								}

								hardware_id = hardware_id_buffer;
								ret            = true;
							}
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Reads the version and license type without checking them against the expected values,
		/// which lets a caller see which decoder applies; returns true whenever decryption yields
		/// at least two bytes.
		/// </summary>
		public static bool DecodeActivationCodeFormat(string activation_code, out LicenseVersion version, out LicenseType type)
		{
			version = LicenseVersion.unknown;
			type    = LicenseType.unknown;

			bool ret = false;

			activation_code = LicensingConversions.unformat(activation_code);

			if (string.IsNullOrEmpty(activation_code))
			{
				return false;
			}

			byte[] encrypted_byte_array = LicensingConversions.convertFromBase32(activation_code);

			if (encrypted_byte_array != null)
			{
				byte[] byte_array = Cipher.decrypt(encrypted_byte_array);

				if ((byte_array != null) &&
				    (byte_array.Length >= 2))
				{
					// get license version		[1 byte version + 1 byte license type]
					version = (LicenseVersion)Enum.Parse(typeof(LicenseVersion), Convert.ToString(byte_array[0], CultureInfo.InvariantCulture));

					// get license type			[1 byte]
					type = (LicenseType)Enum.Parse(typeof(LicenseType), Convert.ToString(byte_array[1], CultureInfo.InvariantCulture));

					ret = true;
				}
			}

			return ret;
		}
	}
}
