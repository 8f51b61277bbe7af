/*
 * Tracks one indoor unit while its options are read and written: its address, a task state,
 * several progress flags, and three 27-character option-code strings, one per option type.
 * Sent-packet flags live in one FlagSendedPacket per type, set and read through
 * SetFlagSendedPacket and GetFlagSendedPacket, and CheckSendedAll combines them with the entry
 * flag. Bytes 5 to 9 of an incoming packet are unpacked nibble by nibble into hex digits of the
 * matching code: a general packet fills positions 1-5 and 8-12, an extend packet fills 15-19 and
 * 22-26.
 */
using System;

namespace TalbeNia.Shared
{
    public class SelectedIndoor
    {
        /// <summary>
        /// Public field starting at Initial; no member of this class changes it.
        /// </summary>
        public TaskState State = TaskState.Initial;

        private byte _addr;
        private bool _isDirtyBytes = false;
        private bool _isEntrySignalSent;
        private bool _sendedComplete;
        private bool _failedProcess;
        /// <summary>
        /// Public flag for callers, starting false.
        /// </summary>
        public bool IsIncompatible = false;

        private FlagSendedPacket _cycleOption;

        private FlagSendedPacket _installationOption;

        private FlagSendedPacket _productOption;

        /// <summary>
        /// Template for each code: the digits 0, 1, 2 and 3 sit at positions 0, 7, 14 and 21 and
        /// are never overwritten, and the dashes between them are replaced by hex digits from
        /// packets; positions 6, 13 and 20 also stay as dashes.
        /// </summary>
        private string _cycleOptionCode = "0------1------2------3-----";

        private string _installationOptionCode = "0------1------2------3-----";

        private string _productOptionCode = "0------1------2------3-----";
        
        public bool IsDirtyBytes
        {
            get { return _isDirtyBytes; }
            set { _isDirtyBytes = value; }
        }
        /// <summary>
        /// One byte, so the address ranges over 0 to 255.
        /// </summary>
        public byte Addr
        {
            get { return _addr; }
            set { _addr = value; }
        }

        /// <summary>
        /// Checked by CheckSendedAll together with both sent flags of a type.
        /// </summary>
        public bool IsEntrySignalSent
        {
            get { return _isEntrySignalSent; }
            set { _isEntrySignalSent = value; }
        }

        public bool SendedComplete
        {
            get { return _sendedComplete; }
            set { _sendedComplete = value; }
        }

        public bool FaiedProcess
        {
            get { return _failedProcess; }
            set { _failedProcess = value; }
        }

        // Get, Set Option Code
        public string CycleOptionCode
        {
            get { return _cycleOptionCode; }
            set { _cycleOptionCode = value; }
        }
        public string InstallationOptionCode
        {
            get { return _installationOptionCode; }
            set { _installationOptionCode = value; }
        }
        public string ProductOptionCode
        {
            get { return _productOptionCode; }
            set { _productOptionCode = value; }
        }

        /// <summary>
        /// Every progress flag starts false and each option type gets its own FlagSendedPacket, so
        /// every sent check starts false.
        /// </summary>
        public SelectedIndoor(byte addr)
        {
            _addr = addr;
            _sendedComplete = false;
            _isEntrySignalSent = false;
            _failedProcess = false;
            _cycleOption = new FlagSendedPacket(IndoorOptionType.Cycle);
            _installationOption = new FlagSendedPacket(IndoorOptionType.Installation);
            _productOption = new FlagSendedPacket(IndoorOptionType.Product);
        }

        /// <summary>
        /// Modes other than SendGeneral and SendExtend, and option type None, fall through both
        /// switches and change nothing.
        /// </summary>
        public void SetFlagSendedPacket(IndoorOptionType optionType, IndoorOptionModeType mode, bool sended)
        {
            switch (optionType)
            {
                case IndoorOptionType.Cycle:
                    switch (mode)
                    {
                        case IndoorOptionModeType.SendGeneral:
                            _cycleOption.SendedGeneral = sended;
                            break;
                        case IndoorOptionModeType.SendExtend:
                            _cycleOption.SendedExtend = sended;
                            break;
                    }
                    break;
                case IndoorOptionType.Installation:
                    switch (mode)
                    {
                        case IndoorOptionModeType.SendGeneral:
                            _installationOption.SendedGeneral = sended;
                            break;
                        case IndoorOptionModeType.SendExtend:
                            _installationOption.SendedExtend = sended;
                            break;
                    }
                    break;
                case IndoorOptionType.Product:
                    switch (mode)
                    {
                        case IndoorOptionModeType.SendGeneral:
                            _productOption.SendedGeneral = sended;
                            break;
                        case IndoorOptionModeType.SendExtend:
                            _productOption.SendedExtend = sended;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false for any unlisted type or mode, the same as an unsent packet, so callers
        /// cannot tell the two apart.
        /// </summary>
        public bool GetFlagSendedPacket(IndoorOptionType optionType, IndoorOptionModeType mode)
        {
            bool sended = false;
            switch (optionType)
            {
                case IndoorOptionType.Cycle:
                    switch (mode)
                    {
                        case IndoorOptionModeType.SendGeneral:
                            sended = _cycleOption.SendedGeneral;
                            break;
                        case IndoorOptionModeType.SendExtend:
                            sended = _cycleOption.SendedExtend;
                            break;
                    }
                    break;
                case IndoorOptionType.Installation:
                    switch (mode)
                    {
                        case IndoorOptionModeType.SendGeneral:
                            sended = _installationOption.SendedGeneral;
                            break;
                        case IndoorOptionModeType.SendExtend:
                            sended = _installationOption.SendedExtend;
                            break;
                    }
                    break;
                case IndoorOptionType.Product:
                    switch (mode)
                    {
                        case IndoorOptionModeType.SendGeneral:
                            sended = _productOption.SendedGeneral;
                            break;
                        case IndoorOptionModeType.SendExtend:
                            sended = _productOption.SendedExtend;
                            break;
                    }
                    break;
            }
            return sended;
        }

        /// <summary>
        /// True only when the entry signal and both halves were sent for that type, e.g. entry and
        /// general sent without extend gives false; None also gives false.
        /// </summary>
        public bool CheckSendedAll(IndoorOptionType optionType)
        {
            switch (optionType)
            {
                case IndoorOptionType.Cycle:
                    return (IsEntrySignalSent && _cycleOption.SendedExtend && _cycleOption.SendedGeneral);
                case IndoorOptionType.Installation:
                    return (IsEntrySignalSent && _installationOption.SendedExtend && _installationOption.SendedGeneral);
                case IndoorOptionType.Product:
                    return (IsEntrySignalSent && _productOption.SendedExtend && _productOption.SendedGeneral);
            }
            return false;
        }

        /// <summary>
        /// Writes one uppercase hex digit at index; value must be 0 to 15, since 16 formats as "10"
        /// and Convert.ToChar throws on a two-character string.
        /// </summary>
        private string SetOptionCodeDigits(string code, int index, int value)
        {
            char[] value1Chars = code.ToCharArray();
            value1Chars[index] = Convert.ToChar(String.Format("{0:X}", value));
            return new string(value1Chars);
        }

        /// <summary>
        /// Needs at least 10 bytes and takes the low nibble of each byte before the high one, e.g.
        /// packet[5]=0x4B, packet[6]=0x01, packet[7]=0x2C write B, 4, 1, 0, C at positions 1-5, and
        /// the 2 from 0x2C starts the second group at 8.
        /// </summary>
        public void SetGeneralOptionCode(IndoorOptionType optionType, byte[] packet)
        {
            string tmpCode = string.Empty;
            // Starts from the stored code, so positions not written here keep their marker, dash
            // or earlier digit; for None the code is empty and the first digit write throws.
            tmpCode = GetOptionCode(optionType);
            int value1 = packet[5] & 0x0F;
            int value2 = (packet[5] & 0xF0) >> 4;
            int value3 = packet[6] & 0x0F;
            int value4 = (packet[6] & 0xF0) >> 4;
            int value5 = packet[7] & 0x0F;
            tmpCode = SetOptionCodeDigits(tmpCode, 1, value1);
            tmpCode = SetOptionCodeDigits(tmpCode, 2, value2);
            tmpCode = SetOptionCodeDigits(tmpCode, 3, value3);
            tmpCode = SetOptionCodeDigits(tmpCode, 4, value4);
            tmpCode = SetOptionCodeDigits(tmpCode, 5, value5);
            // packet[7] is split across the two groups: its low nibble ends the first group and
            // its high nibble starts the second.
            value1 = (packet[7] & 0xF0) >> 4;
            value2 = packet[8] & 0x0F;
            value3 = (packet[8] & 0xF0) >> 4;
            value4 = packet[9] & 0x0F;
            value5 = (packet[9] & 0xF0) >> 4;
            tmpCode = SetOptionCodeDigits(tmpCode, 8, value1);
            tmpCode = SetOptionCodeDigits(tmpCode, 9, value2);
            tmpCode = SetOptionCodeDigits(tmpCode, 10, value3);
            tmpCode = SetOptionCodeDigits(tmpCode, 11, value4);
            tmpCode = SetOptionCodeDigits(tmpCode, 12, value5);
            SetOptionCode(optionType, tmpCode);
        }

        /// <summary>
        /// Unpacks the same bytes as SetGeneralOptionCode into positions 15-19 and 22-26, so the
        /// two halves of a code can arrive in either order.
        /// </summary>
        public void SetExtendOptionCode(IndoorOptionType optionType, byte[] packet)
        {
            string tmpCode = string.Empty;
            tmpCode = GetOptionCode(optionType);
            int value1 = packet[5] & 0x0F;
            int value2 = (packet[5] & 0xF0) >> 4;
            int value3 = packet[6] & 0x0F;
            int value4 = (packet[6] & 0xF0) >> 4;
            int value5 = packet[7] & 0x0F;
            tmpCode = SetOptionCodeDigits(tmpCode, 15, value1);
            tmpCode = SetOptionCodeDigits(tmpCode, 16, value2);
            tmpCode = SetOptionCodeDigits(tmpCode, 17, value3);
            tmpCode = SetOptionCodeDigits(tmpCode, 18, value4);
            tmpCode = SetOptionCodeDigits(tmpCode, 19, value5);
            value1 = (packet[7] & 0xF0) >> 4;
            value2 = packet[8] & 0x0F;
            value3 = (packet[8] & 0xF0) >> 4;
            value4 = packet[9] & 0x0F;
            value5 = (packet[9] & 0xF0) >> 4;
            tmpCode = SetOptionCodeDigits(tmpCode, 22, value1);
            tmpCode = SetOptionCodeDigits(tmpCode, 23, value2);
            tmpCode = SetOptionCodeDigits(tmpCode, 24, value3);
            tmpCode = SetOptionCodeDigits(tmpCode, 25, value4);
            tmpCode = SetOptionCodeDigits(tmpCode, 26, value5);
            SetOptionCode(optionType, tmpCode);
        }

        /// <summary>
        /// Returns the stored code for the type, or an empty string for None.
        /// </summary>
        private string GetOptionCode(IndoorOptionType optionType)
        {
            string tmpCode = string.Empty;
            switch (optionType)
            {
                case IndoorOptionType.Cycle:
                    tmpCode = _cycleOptionCode;
                    break;
                case IndoorOptionType.Installation:
                    tmpCode = _installationOptionCode;
                    break;
                case IndoorOptionType.Product:
                    tmpCode = _productOptionCode;
                    break;
            }
            return tmpCode;
        }

        /// <summary>
        /// None matches no case, so nothing is stored.
        /// </summary>
        private void SetOptionCode(IndoorOptionType optionType, string optionCode)
        {
            switch (optionType)
            {
                case IndoorOptionType.Cycle:
                    _cycleOptionCode = optionCode;
                    break;
                case IndoorOptionType.Installation:
                    _installationOptionCode = optionCode;
                    break;
                case IndoorOptionType.Product:
                    _productOptionCode = optionCode;
                    break;
            }
        }

    }
}
