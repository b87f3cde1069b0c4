/*
 * Maps tag type names to a small set of display names through a private enum. A case-insensitive
 * table turns an incoming name into an enum value, and a second table turns that value into its
 * display name. The display names also feed the lists of common and supported types. FormatTagId
 * normalises a tag id string without using either table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrofen.Common;

namespace Belrofen.Commom
{
    public static class AuthTagMapping
    {
        private enum TagType
        {
            Fm11RF08,
            IcodeSLI,
            IcodeSLIX,
            MifareClassic1K,
            MifareClassicPlus,
            MifareClassicPro,
            MifareDESFire,
            MifareDESFireEV1,
            MifareDESFireEV24K,
            MifarePlusS2K,
            MifareUltralight,
            MifareUltralightC,
            Ntag213
        }

        /// <summary>
        /// Several enum values share a display name, so Values holds duplicates and the methods
        /// below apply Distinct.
        /// </summary>
        private static readonly IDictionary<TagType, string> TypeMapToString = new Dictionary<TagType, string>
        {
            { TagType.Fm11RF08, "MIFARE Classic" },
            { TagType.IcodeSLI, "ICODE SLI" },
            { TagType.IcodeSLIX, "ICODE SLI" },
            { TagType.MifareClassic1K, "MIFARE Classic" },
            { TagType.MifareClassicPlus, "MIFARE Classic Plus" },
            { TagType.MifareClassicPro, "MIFARE Classic Pro" },
            { TagType.MifareDESFire, "MIFARE DESFire" },
            { TagType.MifareDESFireEV1, "MIFARE DESFire EV1" },
            { TagType.MifareDESFireEV24K, "MIFARE DESFire EV2" },
            { TagType.MifarePlusS2K, "MIFARE DESFire EV2" },
            { TagType.MifareUltralight, "MIFARE Ultralight" },
            { TagType.MifareUltralightC, "MIFARE Ultralight C" },
            { TagType.Ntag213, "MIFARE Ultralight C" },
        };

        /// <summary>
        /// Keys are case-insensitive, and some differently spelled inputs point at the same enum
        /// value; Fm11RF08 and Ntag213 have no input key here.
        /// </summary>
        private static readonly IDictionary<string, TagType> StringMapToType = new Dictionary<string, TagType>(StringComparer.OrdinalIgnoreCase)
        {
            { "ICODE SLI", TagType.IcodeSLI },
            { "ICODE SLIX", TagType.IcodeSLIX },
            { "MIFARE Classic", TagType.MifareClassic1K },
            { "MIFARE Classic Plus", TagType.MifareClassicPlus },
            { "MIFARE Classic Pro", TagType.MifareClassicPro },
            { "MIFARE DESFire", TagType.MifareDESFire },
            { "MIFARE DESFire EV1", TagType.MifareDESFireEV1 },
            { "MIFARE DESFire EV2", TagType.MifareDESFireEV24K },
            { "MIFARE Plus", TagType.MifarePlusS2K },
            { "MIFARE Ultralight", TagType.MifareUltralight },
            { "MIFARE Ultralight C", TagType.MifareUltralightC },
            { "Ndef Formattable", TagType.IcodeSLI },
            { "Type A - Mifare Classic", TagType.MifareClassic1K }
        };

        public static IEnumerable<string> GetCommonAuthTagTypes()
        {
            return TypeMapToString.Values.Distinct();
        }

        public static IEnumerable<string> GetSupportedAuthTagTypes()
        {
            // Supported types are the distinct display names starting with MIFARE, which leaves
            // out ICODE SLI.
            return TypeMapToString.Values.Where(t => t.StartsWith("MIFARE")).Distinct();
        }

        public static string MapTypeToCommonType(string tagType)
        {
            // Two lookups: for example "type a - mifare classic" gives MifareClassic1K, which
            // gives "MIFARE Classic"; a name not in the table returns "Unknown".
            if (StringMapToType.TryGetValue(tagType, out var type))
            {
                return TypeMapToString[type];
            }
            return "Unknown";
        }

        public static string FormatTagId(string tagId)
        {
            // remove whitespace and make uppercase
            tagId = tagId.RemoveWhiteSpace().ToUpper();   
            // ToUpper has already turned the prefix into 0X, so this check must ignore case;
            // 0x04a1 becomes 04A1.
            if (tagId.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // remove hex prefix
                tagId = tagId.Substring(2);
            }
            return tagId;
        }
    }
}
