/*
 * Connection test outcome; Messages starts as an empty list.
 */
using System.Collections.Generic;

namespace Belrofen.Model
{
    public class ConnectionTestResult
    {
        public bool Success { get; set; }

        public List<string> Messages { get; set; } = new List<string>();
    }
}
