/*
 * A string-keyed object dictionary compares keys ordinally ignoring case, so "Key" and "KEY" share
 * one entry.
 */
using System;
using System.Collections.Generic;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class CaseInsensitiveDictionary: Dictionary<string, Object>
    {
        public CaseInsensitiveDictionary() : base(StringComparer.OrdinalIgnoreCase)
        {

        }
    }
}
