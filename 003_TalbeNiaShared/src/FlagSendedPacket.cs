/*
 * Records whether the general and the extend half of one option type's data has been sent, both
 * starting false; SelectedIndoor keeps one per option type and reaches the flags through
 * SetFlagSendedPacket.
 */
namespace TalbeNia.Shared
{
    public class FlagSendedPacket
    {
        private IndoorOptionType _optionType;
        private bool _sendedGeneral;
        private bool _sendedExtend;

        public bool SendedGeneral
        {
            get
            {
                return _sendedGeneral;
            }
            set
            {
                _sendedGeneral = value;
            }
        }

        public bool SendedExtend
        {
            get
            {
                return _sendedExtend;
            }
            set
            {
                _sendedExtend = value;
            }
        }

        public FlagSendedPacket(IndoorOptionType optionType)
        {
            _optionType = optionType;
            _sendedGeneral = false;
            _sendedExtend = false;
        }
    }
}
