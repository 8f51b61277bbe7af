/*
 * Tracks one read or write exchange of indoor option data with the indoor unit, moving a current
 * state and a suggested next state forward each time a reply packet is assigned. Assigning
 * ResultPacket stores the packet and runs Evaluate, which compares the packet's Mode and its byte
 * at index 4 with what the current state expects. A packet that does not match leaves both states
 * unchanged. A read walks the cycle, product and install groups in that order, while a write
 * visits only the groups flagged on the Request. The caller must set Request, with a Task other
 * than Initial, before assigning packets, and can call Reset to start over.
 */
using TalbeNia.Shared;
using System.Linq;
using Mode = TalbeNia.Shared.IndoorOptionModeType;

namespace TalbeNia.Controller
{
    class IndoorOptionPacketStateMachine
    {
        /// <summary>
        /// Must be assigned before any packet. Evaluate decides on its Task, Mode, MustWrite flags
        /// and OptionType.
        /// </summary>
        public IndoorOptionRequest Request;
        
        /// <summary>
        /// Only the Task property and Reset touch this field. Evaluate decides on Request.Task, not
        /// on this value.
        /// </summary>
        private IndoorOptionTask _task = IndoorOptionTask.Initial;
        private IndoorOptionState _state = IndoorOptionState.Initial;
        /// <summary>
        /// The state the caller should request next. Evaluate only updates it and never acts on it.
        /// </summary>
        private IndoorOptionState _nextState = IndoorOptionState.Initial;
        
        private PacketReceivedEventArgs _resultPacket;

        /// <summary>
        /// Write-only, and each assignment is one step of the machine. Consecutive states alternate
        /// between expecting Mode 24 and Mode 25, and leaving Initial needs Mode 234, so a
        /// duplicated packet cannot advance the machine twice in a row.
        /// </summary>
        public PacketReceivedEventArgs ResultPacket
        {
            set
            {
                _resultPacket = value;
                Evaluate();
            }
        }

        public IndoorOptionTask Task
        {
            get { return _task; }
            set { _task = value; }
        }

        public IndoorOptionState CurrentState
        {
            get { return _state; }
        }

        public IndoorOptionState NextState
        {
            get { return  _nextState;}
        }

        /// <summary>
        /// Clears Request as well, so a new Request must be assigned before the next packet
        /// arrives.
        /// </summary>
        public void Reset()
        {
            System.Diagnostics.Debug.WriteLine("IndoorOptionPacketStateMachine Reset");
            _task = IndoorOptionTask.Initial;
            _state = IndoorOptionState.Initial;
            _nextState = IndoorOptionState.Initial;
            _resultPacket = null;
            Request = null;
        }

        private void Evaluate()
        {
            // These checks run only in debug builds. In release builds a missing Request reaches
            // the member accesses below.
            System.Diagnostics.Debug.Assert(Request != null);
            System.Diagnostics.Debug.Assert(Request.Task != IndoorOptionTask.Initial);
           
            switch(_state)
            {
                // Received Entry from start initial state...
                case IndoorOptionState.Initial:
                    
                    // Only a Mode 234 reply to a request whose Mode is Entry leaves Initial. Byte
                    // 4 is not checked at this step.
                    if (Request.Mode == Mode.Entry && _resultPacket.Mode == 234)
                    {
                        _state = IndoorOptionState.EntryReceived;

                        // In case of Read task,
                        if (Request.Task == IndoorOptionTask.Read)
                        {
                            _nextState = IndoorOptionState.ReadCycleGeneral;
                        }
                        else
                        {
                            // For a write, the first flagged group is chosen in the order cycle,
                            // product, install. If none is flagged, _nextState keeps its previous
                            // value.
                            if (Request.MustWriteCycleOption)
                            {
                                _nextState = IndoorOptionState.WriteCycleGeneral;
                            }
                            else if (Request.MustWriteProductOption)
                            {
                                _nextState = IndoorOptionState.WriteProductGeneral;
                            }
                            else if (Request.MustWriteWriteInstallationOption)
                            {
                                _nextState = IndoorOptionState.WriteInstallGeneral;
                            }


                        }





                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("Initial 다른값");
                    }
                   

                    break;

                case IndoorOptionState.EntryReceived:

                    // Mode 24 is required here. A read also needs byte 4 equal to 3. A write picks
                    // its group from the flags again and does not check byte 4.
                    if (_resultPacket.Mode == 24)
                    {
                        // Example: a read request gets a packet with Mode 24 and Packet[4] equal
                        // to 3, and moves to ReadCycleGeneralReceived with ReadCycleExtend next.
                        // The same packet with Packet[4] equal to 1 is ignored. The packet must
                        // hold at least five bytes.
                        if (Request.Task == IndoorOptionTask.Read
                            && _resultPacket.Packet[4] == 3)
                        {
                            _state = IndoorOptionState.ReadCycleGeneralReceived;
                            _nextState = IndoorOptionState.ReadCycleExtend;
                        }
                        else if (Request.Task == IndoorOptionTask.Write)
                        {
                            if (Request.MustWriteCycleOption)
                            {
                                _state = IndoorOptionState.WriteCycleGeneralReceived;

                                _nextState = IndoorOptionState.WriteCycleExtend;
                            }
                            else if (Request.MustWriteProductOption)
                            {
                                _state = IndoorOptionState.WriteProductGeneralReceived;
                                _nextState = IndoorOptionState.WriteProductExtend;
                            }
                            else if (Request.MustWriteWriteInstallationOption)
                            {
                                _state = IndoorOptionState.WriteInstallGeneralReceived;
                                _nextState = IndoorOptionState.WriteInstallExtend;
                            }
                        }
                    }
                    break;
   
                case IndoorOptionState.ReadCycleGeneralReceived:

                    if (_resultPacket.Mode == 25 && _resultPacket.Packet[4] == 3)
                    {
                        _state = IndoorOptionState.ReadCycleExtendReceived;

                        _nextState = IndoorOptionState.ReadProductGeneral;
                    }
                    break;

                case IndoorOptionState.ReadCycleExtendReceived:
                    if (_resultPacket.Mode == 24 && _resultPacket.Packet[4] == 1)
                    {
                        _state = IndoorOptionState.ReadProductGeneralReceived;
                        _nextState = IndoorOptionState.ReadProductExtend;
                    }
                    break;

                case IndoorOptionState.ReadProductGeneralReceived:
                    if (_resultPacket.Mode == 25 && _resultPacket.Packet[4] == 1)
                    {
                        _state = IndoorOptionState.ReadProductExtendReceived;
                        _nextState = IndoorOptionState.ReadInstallGeneral;
                    }
                    break;

                case IndoorOptionState.ReadProductExtendReceived:

                    if (_resultPacket.Mode == 24 && _resultPacket.Packet[4] == 2)
                    {
                        _state = IndoorOptionState.ReadInstallGeneralReceived;
                        _nextState = IndoorOptionState.ReadInstallExtend;
                    }
                    break;

                case IndoorOptionState.ReadInstallGeneralReceived:
                    if (_resultPacket.Mode == 25 && _resultPacket.Packet[4] == 2)
                    {
                        _state = IndoorOptionState.ReadInstallExtendReceived;
                        // End of the read sequence. Initial as the next state means there is
                        // nothing more to request. No case moves out of ReadInstallExtendReceived,
                        // so only Reset starts a new exchange.
                        _nextState = IndoorOptionState.Initial;
                    }
                    break;

                case IndoorOptionState.WriteCycleGeneralReceived:

                    if (_resultPacket.Mode == 25 && _resultPacket.Packet[4] == 3)
                    {
                        _state = IndoorOptionState.WriteCycleExtendReceived;

                        // After the cycle group, the next flagged group is chosen. With none left,
                        // the write is complete.
                        if (Request.MustWriteProductOption)
                        {
                            _nextState = IndoorOptionState.WriteProductGeneral;
                        }
                        else if (Request.MustWriteWriteInstallationOption)
                        {
                            _nextState = IndoorOptionState.WriteInstallGeneral;
                        }
                        else
                        {
                            _nextState = IndoorOptionState.WriteComplete;
                        }
                    }
                    break;


                case IndoorOptionState.WriteCycleExtendReceived:


                    // Here the branch depends on OptionType rather than the flags. Inverter
                    // expects byte 4 equal to 1 and continues with product, while Heater expects
                    // byte 4 equal to 2 and jumps to install. Any other type stays in this state.
                    if (Request.OptionType == IndoorOptionType.Inverter && _resultPacket.Mode == 24 && _resultPacket.Packet[4] == 1)
                    {
                        _state = IndoorOptionState.WriteProductGeneralReceived;
                        _nextState = IndoorOptionState.WriteProductExtend;
                    }
                    else if (Request.OptionType == IndoorOptionType.Heater && _resultPacket.Mode == 24 && _resultPacket.Packet[4] == 2)
                    {
                        _state = IndoorOptionState.WriteInstallGeneralReceived;
                        _nextState = IndoorOptionState.WriteInstallExtend;
                    }



                    break;
                case IndoorOptionState.WriteProductGeneralReceived:

                    if (_resultPacket.Mode == 25 && _resultPacket.Packet[4] == 1)
                    {
                        _state = IndoorOptionState.WriteProductExtendReceived;

                        // Install follows product only when it is flagged. Otherwise the write
                        // finishes here.
                        if (Request.MustWriteWriteInstallationOption)
                        {
                            _nextState = IndoorOptionState.WriteInstallGeneral;
                        }
                        else
                        {
                            _nextState = IndoorOptionState.WriteComplete;
                        }
                    }
                    break;


                case IndoorOptionState.WriteProductExtendReceived:
                    if (_resultPacket.Mode == 24 && _resultPacket.Packet[4] == 2)
                    {
                        _state = IndoorOptionState.WriteInstallGeneralReceived;
                        _nextState = IndoorOptionState.WriteInstallExtend;
                    }
                    break;

                // Install is always the last group, so a match here completes the write.
                case IndoorOptionState.WriteInstallGeneralReceived:
                    if (_resultPacket.Mode == 25 && _resultPacket.Packet[4] == 2)
                    {
                        _state = IndoorOptionState.WriteInstallExtendReceived;
                        _nextState = IndoorOptionState.WriteComplete;
                    }
                    break;

                // Request Option Data to Indoor...
                case IndoorOptionState.ReadCycleGeneral:
                    break;

                case IndoorOptionState.ReadCycleExtend:
                    break;

                case IndoorOptionState.ReadProductGeneral:
                    break;

                case IndoorOptionState.ReadProductExtend:
                    break;

                case IndoorOptionState.ReadInstallGeneral:
                    break;

                case IndoorOptionState.ReadInstallExtend:
                    break;

                // WriteInstallExtendReceived is the final write state. Later packets leave it
                // unchanged until Reset.
                case IndoorOptionState.WriteInstallExtendReceived:
                    break;

                default:
                    break;
            }
        }
    }
}
