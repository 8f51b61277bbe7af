/*
 * Drives a remote-control window for indoor units. When the device service adds a unit, the
 * controller creates a list row and registers five gadget entities for that address. Display
 * updates then write values into those rows, and ExecuteRemocon builds one 14-byte command per
 * selected address and raises PacketSent, which the constructor wires to the communication
 * service. The list view reference is taken from the view in Initialize, so Initialize must run
 * before the constructor adds columns. Column names double as data IDs, which ties list cells,
 * gadget keys and incoming entity IDs together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeNia.Shared;
using TalbeNia.Service;
using TalbeNia.Shared.Gadget;
using TalbeNia.View;

namespace TalbeNia.Controller
{
    public class RemoconController
    {
        #region 렌캔변수

        /// <summary>
        /// Holds one entity per address and column data ID. DeviceUnitService_DeviceAdded fills it,
        /// and ExecuteRemocon and DisplayService_DataEntityUpdated look entries up in it.
        /// </summary>
        ContainerGadget _remoconGadget = null;
        RemoconView _remoconView = null;
        /// <summary>
        /// Points at the view's own list and is reassigned in Initialize. Rows are keyed by
        /// two-digit address text.
        /// </summary>
        ListView _uiUnitList = null; // Remocon List

        bool _isIMUExist = false;
        bool _isSendTrackingPacket = false;
        bool _isSendServicePacket = false;
        bool _isTempUnit = true;

        #endregion

        public RemoconController()
        {
            _remoconView = new RemoconView(this);
            _bufferedPacket = new Queue<byte[]>(100);

            _remoconGadget = new ContainerGadget();

            // Initialize must come before the column setup below, because it is what assigns
            // _uiUnitList.
            Initialize();

            ServiceManager.DisplayService.AddContainerGadget(_remoconGadget);
            ServiceManager.DisplayService.DataEntityUpdated += new EventHandler<DataEntityEventArgs>(DisplayService_DataEntityUpdated);
            ServiceManager.DeviceUnitService.DeviceAdded += new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);

            // Each packet built by ExecuteRemocon reaches the communication service through this
            // subscription.
            PacketSent += new EventHandler<PacketSentEventArgs>(ServiceManager.CommunicationService.Remocon_PacketSent);

            // uiDeviceList 추가
            ColumnHeader column1 = new ColumnHeader("ADDR");
            ColumnHeader column2 = new ColumnHeader("CK0001");
            ColumnHeader column3 = new ColumnHeader("CK0002");
            ColumnHeader column4 = new ColumnHeader("CK0003");
            ColumnHeader column5 = new ColumnHeader("CK0004");
            // For every column after the first, the Name is the data ID used for subitem names,
            // gadget keys and the Columns.ContainsKey check on updates.
            column1.Name = "Addr";
            column1.TextAlign = HorizontalAlignment.Center;
            column2.Name = "CK0001";
            column2.TextAlign = HorizontalAlignment.Center;
            column3.Name = "CK0002";
            column3.TextAlign = HorizontalAlignment.Center;
            column4.Name = "CK0003";
            column4.TextAlign = HorizontalAlignment.Center;
            column5.Name = "CK0004";
            column5.TextAlign = HorizontalAlignment.Center;
            column1.Text = LocalText.GetInstance().GetDomainText("Idiom_Address");
            column2.Text = LocalText.GetInstance().GetDomainText("Idiom_Power");
            column3.Text = LocalText.GetInstance().GetDomainText("Idiom_OpMode");
            column4.Text = LocalText.GetInstance().GetDomainText("Indoor_SetTemp");
            column5.Text = LocalText.GetInstance().GetDomainText("Indoor_FanSpeed");
            _uiUnitList.Columns.Add(column1);
            _uiUnitList.Columns.Add(column2);
            _uiUnitList.Columns.Add(column3);
            _uiUnitList.Columns.Add(column4);
            _uiUnitList.Columns.Add(column5);
            _uiUnitList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            _uiUnitList.Sorting = SortOrder.Ascending;
        }

        #region 방법

        public void Initialize()
        {
            _remoconView.Initialize();
            _remoconView.StartPosition = FormStartPosition.CenterScreen;
            _uiUnitList = _remoconView._uiUnitList;

            // Clears the rows but keeps the columns, so calling Initialize again after
            // construction does not add a second set of headers.
            _uiUnitList.Items.Clear();

            _isIMUExist = false;
            _isSendTrackingPacket = false;
            _isSendServicePacket = false;
            _isTempUnit = true;
            _remoconGadget.Initialize();
        }

        /// <summary>
        /// Flips visibility based on the view's current Visible state.
        /// </summary>
        public void ToggleShow(bool show)
        {
            if (!_remoconView.Visible)
                _remoconView.Show();
            else
                _remoconView.Hide();
        }

        /// <summary>
        /// Returns false when nothing is selected or when the first address has no set-point
        /// entity. Otherwise it sends one packet for each address that passes the power check and
        /// returns true, even if every address was skipped.
        /// </summary>
        public bool ExecuteRemocon(ArrayList selectedAddr, bool individual, int temp, Operation oper, FanSpeed fan, bool isOn, bool isOper)
        {
            if (selectedAddr.Count == 0)
            {
                // 선택하여주십시오.
                MessageBox.Show(LocalText.GetInstance().GetAppText("DlgRemoteController_SelectIndoor"),
                       LocalText.GetInstance().GetAppText("MenuAddOn_Tools_Controller"),
                       MessageBoxButtons.OK,
                       MessageBoxIcon.Warning);
                return false;
            }

            int triggerValue = temp;

            GadgetEntity gadgetEntity;
            // The set-point entity of the first selected address alone decides the unit conversion
            // applied to every address.
            if (!_remoconGadget.GetValueEntity(
                new DisplayKEY(Convert.ToInt32(selectedAddr[0].ToString(),10), "CK0003"), //protocol에 적혀있는 대로 set point만
                out gadgetEntity))
            {
                return false;
            }

            double temptemp = temp;
            Measure protocolUnit = gadgetEntity.ProtocolUnit;
            Measure displayUnit = gadgetEntity.DisplayUnit;
            // Converts the requested temperature only when the display and protocol units differ.
            // For example, with display Celsius and protocol Fahrenheit, 24 gives 24 × 1.8 + 32 =
            // 75.2, which Convert.ToInt16 rounds to 75.
            if (protocolUnit != displayUnit)
            {
                if(displayUnit == Measure.Temperature_Celsius)
                {
                    if(protocolUnit == Measure.Temperature_Fahrenheit)
                    {
                        temptemp = (temptemp * 1.8) + 32.0;
                    }

                }
                else if(displayUnit == Measure.Temperature_Fahrenheit)
                {
                    if(protocolUnit == Measure.Temperature_Celsius)
                    {
                        temptemp = (temptemp - 32.0) / 1.8;
                    }
                }
                triggerValue = Convert.ToInt16(temptemp);
            }

            // Each entry must be a decimal address string that matches a list item key, such as
            // "05".
            foreach (string item in selectedAddr)
            {
                // When isOper is false, units whose power cell is not "On" are skipped, so only
                // running units get the change.
                if (isOper == false)
                {
                    bool onOff = _uiUnitList.Items[item].SubItems["CK0001"].Text == "On" ? true : false;
                    if (onOff == false)
                        continue;
                }


                int idx = 0;
                // Template packet. Bytes 2, 6 to 10 and 12 are overwritten per address below, and
                // the rest stay as given.
                byte[] data = new byte[] {0x32, 0xD0, 0x00, 0xB0, 0x1F, 0x04,
                                           0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                           0x00, 0x34};
                byte setTemp = 0, fans = 0, checksum = 0;

                data[2] = Convert.ToByte(item, 10);

                // Keeps only the low five bits, so values 0 to 31 pass unchanged. Convert.ToByte
                // throws OverflowException when triggerValue is outside 0 to 255.
                setTemp = (byte)(Convert.ToByte(triggerValue) & 0x1F);
                data[10] = 0x00;

                // Mode code for byte 7. Any unlisted Operation falls back to 0x00, the same code
                // as AUTO.
                switch (oper)
                {
                    case Operation.COOL:
                        {
                            data[7] = 0x01;
                        }
                        break;
                    case Operation.HEAT:
                        {
                            data[7] = 0x04;
                        }
                        break;
                    case Operation.DRY:
                        {
                            data[7] = 0x02;
                        }
                        break;
                    case Operation.FAN:
                        {
                            data[7] = 0x03;
                        }
                        break;
                    case Operation.AUTO:
                        {
                            data[7] = 0x00;
                        }
                        break;
                    case Operation.NORMALVENT:
                        {
                            data[7] = 0x07;
                        }
                        break;
                    case Operation.EXCHANGEVENT:
                        {
                            data[7] = 0x0F;
                        }
                        break;
                    case Operation.AIRFRESH:
                        {
                            data[7] = 0x17;
                        }
                        break;
                    case Operation.SLEEP:
                        {
                            data[7] = 0x1F;
                        }
                        break;
                    case Operation.AUTOVENT:
                        {
                            data[7] = 0x4F;
                        }
                        break;

                    default:
                        data[7] = 0x00;
                        break;

                }

                // The fan bits share byte 6 with the set point. An unlisted FanSpeed leaves fans
                // at 0, the same as AUTO.
                switch (fan)
                {
                    case FanSpeed.AUTO:
                        {
                            fans = (byte)0x00;
                        }
                        break;
                    case FanSpeed.LOW:
                        {
                            fans = (byte)0x40;
                        } break;
                    case FanSpeed.MIDDLE:
                        {
                            fans = (byte)0x80;
                        } break;
                    case FanSpeed.HIGH:
                        {
                            fans = (byte)0xA0;
                        } break;
                }

                // Example: set point 24 (0x18) with LOW (0x40) gives 0x58.
                data[6] = (byte)(setTemp | fans);


                // The power state picks the upper bits of byte 8, and the scope flags below are
                // OR-ed into its low bits.
                if (isOn)
                {
                    data[8] = (byte)0xF0;
                }
                else
                {
                    data[8] = (byte)0xC0;
                }

                if (individual)
                {
                    data[8] = (byte)(data[8] | (byte)0x06);
                    data[9] = (byte)0x21;
                }
                else
                {
                    data[8] = (byte)(data[8] | (byte)0x04);
                    data[9] = (byte)0x21;
                }

                // XOR of bytes 1 through 11. Byte 0 and the trailing byte are left out, and byte
                // 12 is written only afterwards, so it is not part of its own sum.
                for (idx = 1; idx <= 11; idx++)
                {
                    checksum ^= data[idx];
                }
                data[12] = checksum;

                // Raises one event per address. With no subscriber, the packet is built and then
                // discarded.
                if (PacketSent != null)
                {
                    PacketSent(this, new PacketSentEventArgs(data));
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the unit's state back from the list text rather than from the gadget entities, so
        /// it reflects only what DisplayService_DataEntityUpdated last wrote. addr must be an
        /// existing row key.
        /// </summary>
        public void GetDeviceStatus(string addr, out bool operStatus, out Operation operMode, out int setTemp, out FanSpeed fanspeed)
        {
            operStatus = _uiUnitList.Items[addr].SubItems["CK0001"].Text == "On" ? true : false;
            // Korean or English keywords are checked in the order auto, cool, dry, fan, heat, and
            // the first match wins. English is compared lower-cased, and any other text yields
            // AUTO.
            if (_uiUnitList.Items[addr].SubItems["CK0002"].Text.Contains("자동")
                || _uiUnitList.Items[addr].SubItems["CK0002"].Text.ToLower().Contains("auto"))
                operMode = Operation.AUTO;
            else if (_uiUnitList.Items[addr].SubItems["CK0002"].Text.Contains("냉방")
                || _uiUnitList.Items[addr].SubItems["CK0002"].Text.ToLower().Contains("cool"))
                operMode = Operation.COOL;
            else if (_uiUnitList.Items[addr].SubItems["CK0002"].Text.Contains("제습")
                || _uiUnitList.Items[addr].SubItems["CK0002"].Text.ToLower().Contains("dry"))
                operMode = Operation.DRY;
            else if (_uiUnitList.Items[addr].SubItems["CK0002"].Text.Contains("송풍")
                || _uiUnitList.Items[addr].SubItems["CK0002"].Text.ToLower().Contains("fan"))
                operMode = Operation.FAN;
            else if (_uiUnitList.Items[addr].SubItems["CK0002"].Text.Contains("난방")
                || _uiUnitList.Items[addr].SubItems["CK0002"].Text.ToLower().Contains("heat"))
                operMode = Operation.HEAT;
            else
                operMode = Operation.AUTO;

            string temp = _uiUnitList.Items[addr].SubItems["CK0003"].Text;
            // The "-" placeholder in a newly added row fails to parse, so setTemp falls back to
            // 24.
            try
            {
                setTemp = Convert.ToInt16(temp);
            }
            catch(Exception)
            {
                setTemp = 24;
            }

            // Fan speed uses the same keyword matching. Unmatched text, including "-", yields
            // AUTO.
            if (_uiUnitList.Items[addr].SubItems["CK0004"].Text.Contains("자동") 
                || _uiUnitList.Items[addr].SubItems["CK0004"].Text.ToLower().Contains("auto"))
                fanspeed = FanSpeed.AUTO;
            else if (_uiUnitList.Items[addr].SubItems["CK0004"].Text.Contains("미풍") 
                || _uiUnitList.Items[addr].SubItems["CK0004"].Text.ToLower().Contains("low") )
                fanspeed = FanSpeed.LOW;
            else if (_uiUnitList.Items[addr].SubItems["CK0004"].Text.Contains("약풍") 
                || _uiUnitList.Items[addr].SubItems["CK0004"].Text.ToLower().Contains("middle") )
                fanspeed = FanSpeed.MIDDLE;
            else if (_uiUnitList.Items[addr].SubItems["CK0004"].Text.Contains("강풍") 
                || _uiUnitList.Items[addr].SubItems["CK0004"].Text.ToLower().Contains("high") )
                fanspeed = FanSpeed.HIGH;
            else
                fanspeed = FanSpeed.AUTO;
        }

        public void SelectAllIndoor()
        {
            foreach (ListViewItem item in _uiUnitList.Items)
            {
                item.Selected = true;
            }
        }

        public void DeSelectAllIndoor()
        {
            foreach (ListViewItem item in _uiUnitList.Items)
            {
                item.Selected = false;
            }
        }


        /// <summary>
        /// Raises the set point by one, up to 30, only while _isTempUnit is true. Otherwise temp is
        /// returned unchanged.
        /// </summary>
        public int SetTempUp(int temp)
        {
            if (_isTempUnit)
            {
                if (temp < 30)
                {
                    temp++;
                }
            }

            return temp;
        }

        /// <summary>
        /// Lowers the set point by one, down to 18, under the same flag. For example, 18 stays 18.
        /// </summary>
        public int SetTempDown(int temp)
        {
            if (_isTempUnit)
            {
                if (temp > 18)
                {
                    temp--;
                }
            }

            return temp;

        }
        #endregion

        #region 프라퍼티
        /// <summary>
        /// True only when both send flags are set and the IMU flag is clear. Initialize clears all
        /// three, so this reads false right after Initialize.
        /// </summary>
        public bool IsEnable
        {
            get 
            {
                if (!_isSendTrackingPacket || !(_isSendServicePacket) || _isIMUExist)
                    return false;
                else
                    return true;
            }
        }
        #endregion
        
        #region 핸들러
        /// <summary>
        /// Raises PacketSent for an already built packet and does nothing when no handler is
        /// attached.
        /// </summary>
        private void OnPacketSentEvent(byte[] data)
        {
            if (PacketSent != null)
            {
                PacketSent(this, new PacketSentEventArgs(data));
            }
        }

        /// <summary>
        /// Ignores updates for address and ID pairs that DeviceUnitService_DeviceAdded has not
        /// registered.
        /// </summary>
        private void DisplayService_DataEntityUpdated(object sender, DataEntityEventArgs e)
        {
            DataEntity dataEntity = e.DataEntity;
            GadgetEntity gadgetEntity;
            if (!_remoconGadget.GetValueEntity(
                new DisplayKEY(dataEntity.SenderAddress, dataEntity.ID),
                out gadgetEntity))
            {
                return;
            }
            // Formats the address as the row key, so 5 becomes "05".
            string strAddress = string.Format("{0:D2}", dataEntity.SenderAddress);
            string strDataID = dataEntity.ID;

            // Only IDs that name a column are written. This excludes the entity registered under
            // the address text itself, and rows that do not exist are skipped.
            if (_uiUnitList.Columns.ContainsKey(strDataID) &&
                _uiUnitList.Items.ContainsKey(strAddress))
            {
                // Shows the entity's ToString text with every slash removed.
                _uiUnitList.Items[strAddress].SubItems[strDataID].Text = gadgetEntity.ToString().Replace("/", "");
            }
        }

        private void DeviceUnitService_DeviceAdded(object sender, DeviceAddedEventArgs e)
        {
            int address = e.Address;
            // Addresses outside 0 to 64 are ignored, and no row or entities are created for them.
            if (address < 0 || address > 64)
                return;

            // 1. uiDeviceList에 추가
            string[] strNewSubItemArr = new string[5] 
            { 
                string.Format("{0:D2}", address), // Address : [0~64] = [00~64]
                _uiUnitList.Columns[1].Name, // "CK0001",
                _uiUnitList.Columns[2].Name, // "CK0002",
                _uiUnitList.Columns[3].Name, // "CK0003",
                _uiUnitList.Columns[4].Name, // "CK0004",
            };

            // Data cells show "-" until the first update arrives.
            string[] strNewItemArr = new string[]{strNewSubItemArr[0], "-", "-", "-", "-"};
            ListViewItem item = new ListViewItem(strNewItemArr);
            item.Name = strNewSubItemArr[0];
            _uiUnitList.Items.Add(item);

            for (int idx = 0; idx < strNewSubItemArr.Length; idx++)
            {
                // The item is named like subitem 0, so Items["05"] finds this row. Each name is
                // also the data ID of the entity registered for that cell.
                item.SubItems[idx].Name = strNewSubItemArr[idx];
                // At index 0 this registers an entity whose data ID is the address text itself.
                GadgetEntity entity = new GadgetEntity(new DisplayKEY(address, strNewSubItemArr[idx]));
                entity.Name = _uiUnitList.Columns[idx].Text;
                // Power gets the text display style and operation mode gets MultiValue 1. The
                // other entities keep their defaults.
                if(idx == 1)
                    entity.Type = GagetEntityDisplayStyle.Text; //Operation
                else if(idx ==2)
                    entity.MultiValue = 1; //Operation
                _remoconGadget.AddGadgetValueEntity(entity);
            }
        }
        #endregion

        #region 변수
        // 버퍼링 내용 (메인보드 통신 bps원활하지 않을 수 있음)
        Queue<byte[]> _bufferedPacket;

        /// <summary>
        /// Subscribed to the communication service in the constructor, and carries each finished
        /// command packet.
        /// </summary>
        public event EventHandler<PacketSentEventArgs> PacketSent = null;
        #endregion

    }
}
