/*
 * Hands event handlers one decoded error-history record. The dictionary is stored as given, not
 * copied, so later changes made by the sender or a handler show through.
 */
using System;
using System.Collections.Generic;

namespace TalbeNia.Shared
{
    /// <summary>
    /// One decoded error-history record: value name to text.
    /// </summary>
    public class ParsedEEPROMPacketEventArgs : EventArgs
    {
        private Dictionary<string, string> _parsedErrorHistoryPacket;

        public ParsedEEPROMPacketEventArgs(Dictionary<string, string> parsedErrorHistoryPacket)
        {
            _parsedErrorHistoryPacket = parsedErrorHistoryPacket;
        }

        public Dictionary<string, string> ParsedErrorHistoryPacket
        {
            get { return _parsedErrorHistoryPacket; }
        }
    }
}
