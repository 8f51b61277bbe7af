/*
 * Loads an XML protocol description, plain or decrypted, validates it against a schema, and
 * indexes its device address ranges, per-mode and sub-mode value rules, combiner templates, EEPROM
 * layout and refrigerant detection factors into dictionaries. Once Initialize has subscribed to a
 * PacketTokenizer, each received packet is checked against those tables, its bits are mirrored per
 * byte and cut into fields, and each field is converted, conditionally rewritten, calibrated,
 * filtered and raised as a DataEntity through EntityReceived. A decoded field value can select a
 * SubMode rule set, and a value there can select one more, so one packet is decoded through up to
 * three nested levels. Whole error-history packets take a separate path into a name-to-text table
 * raised through ErrorHistroyPacketParsed. State carried across packets includes the per-sender
 * combiner strings, the security option table and the refrigerant mode flag.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Threading;

using TalbeNia.Shared;

namespace TalbeNia.Communicator
{
    public class ProtocolParser
    {
        /// <summary>
        /// Passed to CryptoAES.Decrypt by GetBufferProtocolXml when the protocol file does not
        /// contain the plain root tags.
        /// </summary>
        private const string CRYPTO_SHARED_KEY = "<protocol-crypto-key>";

        private string _type;
        private string _modelName;
        private XPathDocument _protocol;        
        
        /// Key = deviceType+"_"+mode
        private Dictionary<string, XPathNavigator> _protocolByModeTable;
        /// Key = deviceType+"_"+id+"_"+value
        private Dictionary<string, XPathNavigator> _protocolBySubModeTable;
        /// Key = formID
        private Dictionary<string, string> _combineForms;
        /// Key = AirKit Address, Value = deviceType
        private Dictionary<int, string> _deviceRange;
        /// <summary>
        /// Name-to-text results of one error-history packet; filled inside ParseErrorHistoryPacket
        /// and holds data only while its event handlers run.
        /// </summary>
        private Dictionary<string, string> _eepromDataTable;
        /// <summary>
        /// Maps each RefrigerantDetection Factor's text to its ID attribute; keyed by the text, so
        /// two factors with the same text make Initialize throw. Passed as-is in every
        /// DetectedRefrigerantMode event.
        /// </summary>
        private Dictionary<string, string> _refrigerantFactorTable;

        /// <summary>
        /// The EEPROMDataFormat element of the device model; ParseErrorHistoryPacket reads its
        /// Value children, so error-history decoding needs this element to have been loaded.
        /// </summary>
        private XPathNavigator _eepromValueXNavigator;
        
        /// Security option ID table
        /// Key : Control Value ID, Value : (Confidential ID, Confidential Target Node)
        private Dictionary<string, Dictionary<string, string>> _securityOptionID;

        /// <summary>
        /// Returns the live table that SecurityOptionIfCondition clears and refills as packets
        /// arrive, so callers see later changes rather than a snapshot.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> SecurityOptionID 
        {
            get { return _securityOptionID; }
        }

        /// <summary>
        /// ID of the list value watched for refrigerant mode, and the raw list number that means
        /// the mode is on; both come from the RefrigerantDetection element's attributes.
        /// </summary>
        private string _refrigerantDetectID;
        private string _refrigerantDetectValue;
        /// <summary>
        /// Last state reported through DetectedRefrigerantMode, so the event fires only when the
        /// state flips.
        /// </summary>
        private bool _refrigerantModeRun;

        /// <summary>
        /// Binds the prefix ns to the rule schema namespace; every XPath in this class uses that
        /// prefix, so it must be set before any parsing step runs.
        /// </summary>
        private XmlNamespaceManager _namespaceManager;
        
        public string Value802 = string.Empty;
        public string Value804 = string.Empty;
                
        public string Type 
        {
            get
            {
                return _type;
            }
        }

        public string ModelName 
        {
            get
            {
                return _modelName;
            }
        }

        public Dictionary<int, string> DeviceRange
        {
            get
            {
                return _deviceRange;
            }
        }

        /// <summary>
        /// Raised for each decoded field that passes its filter, for each mask item and for each
        /// combiner update; handlers run synchronously on the thread that delivers the tokenizer's
        /// packet event.
        /// </summary>
        public event EventHandler<DataEntityEventArgs> EntityReceived;
        /// <summary>
        /// Raised by AddToDeviceRange for every AddressRange element during Initialize, so handlers
        /// must be attached before Initialize to see them.
        /// </summary>
        public event EventHandler<RuleEntityEventArgs> RuleEntityReceived;
        /// <summary>
        /// Carries _eepromDataTable itself, which is cleared right after the handlers return; a
        /// handler that keeps the data must copy it.
        /// </summary>
        public event EventHandler<ParsedEEPROMPacketEventArgs> ErrorHistroyPacketParsed;
        /// <summary>
        /// Raised only when the refrigerant mode flag changes, with the new state and the factor
        /// table.
        /// </summary>
        public event EventHandler<RefrigerantFactorEventArgs> DetectedRefrigerantMode;

        /// <summary>
        /// Creates empty tables; CheckDecodable rejects every packet until Initialize has loaded a
        /// protocol.
        /// </summary>
        public ProtocolParser()
        {
            _protocolByModeTable = new Dictionary<string, XPathNavigator>();
            _protocolBySubModeTable = new Dictionary<string, XPathNavigator>();
            _combineForms = new Dictionary<string, string>();
            _deviceRange = new Dictionary<int, string>();
            _eepromDataTable = new Dictionary<string, string>();
            _refrigerantFactorTable = new Dictionary<string, string>();  
            _securityOptionID = new Dictionary<string, Dictionary<string, string>>();
        }
 
        /// <summary>
        /// Resets all tables, loads the protocol file, validates it while parsing and indexes the
        /// first DeviceModel element. A missing schema, unreadable file, schema violation or
        /// duplicate key while indexing surfaces as an exception from this call.
        /// </summary>
        public void Initialize(string protocolPath, PacketTokenizer _tokenizer)
        {
            // Packets reach ParsePacket and ParseErrorHistoryPacket only through these handlers.
            _tokenizer.PacketReceived += (new EventHandler<PacketReceivedEventArgs>(_tokenizer_PacketReceived));
            _tokenizer.EntireErrorHistoryPacketReceived += (new EventHandler<PacketReceivedEventArgs>(_tokenizer_EntireErrorHistoryPacketReceived));
            // Clearing also drops per-sender combiner strings and security options built from
            // earlier packets, and resetting the refrigerant flag makes the next detection report
            // again.
            _protocolByModeTable.Clear();
            _protocolBySubModeTable.Clear();
            _combineForms.Clear();
            _deviceRange.Clear();
            _eepromDataTable.Clear();
            _refrigerantFactorTable.Clear();
            _securityOptionID.Clear();
            _refrigerantDetectID = "";
            _refrigerantDetectValue = "";
            _refrigerantModeRun = false;

            // Schema and setting about rule scipt
            XmlSchemaSet schema = new XmlSchemaSet();
            // The schema is read from the Projects\RuleScript folder under the application
            // start-up path, so that file must be present there.
            schema.Add("urn:AirKitRuleSchema", Application.StartupPath + "\\.\\Projects\\RuleScript\\AirKitRuleSchema.xsd");

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas = schema;
            // With a handler attached, validation problems go to ValidationErrorEventHandler;
            // without one the reader would throw XmlSchemaValidationException itself for errors.
            settings.ValidationEventHandler += new ValidationEventHandler(ValidationErrorEventHandler);

            // Create the XmlReader object.
            byte[] bytes = this.GetBufferProtocolXml(protocolPath);
            // The bytes may have been decrypted in memory, so the reader works on a MemoryStream
            // rather than on the file.
            Stream stream = new MemoryStream(bytes);
            
            // Validation happens as the XPathDocument constructor consumes this reader, so invalid
            // content throws there, before any table is filled.
            XmlReader reader = XmlReader.Create(stream, settings);

            // Parse the file. 
            XPathDocument protocolDocument = new XPathDocument(reader);
            XPathNavigator docNav = protocolDocument.CreateNavigator();
            
            // Create XmlNamespaceManager object
            _namespaceManager = new XmlNamespaceManager(docNav.NameTable);
            // The URI matches the one the schema was added under; the prefix must match the one
            // written in every Select call.
            _namespaceManager.AddNamespace("ns", "urn:AirKitRuleSchema");
                        
            // Only the first DeviceModel under the root is indexed; any further ones are ignored.
            XPathNodeIterator deviceModelIter = docNav.Select("/ns:RS485Protocol/ns:DeviceModel", _namespaceManager);
            deviceModelIter.MoveNext();
            ParseDeviceModel(deviceModelIter.Current);
        }        

        /// <summary>
        /// Dispatches the device model's child elements by name in document order and skips unknown
        /// names. A second EEPROMDataFormat replaces the first, while repeated AddressRange,
        /// ResponseProtocol, Combiner and RefrigerantDetection elements add to the tables.
        /// </summary>
        private void ParseDeviceModel(XPathNavigator deviceModel)
        {
            // Only element children are visited, so comments and text between them are skipped.
            XPathNodeIterator iterAll = deviceModel.SelectChildren(XPathNodeType.Element);

            foreach (XPathNavigator xNodeOfDeivceModel in iterAll)
            {
                switch (xNodeOfDeivceModel.Name)
                {
                    case "Combiner":
                        CreateCombineDictionary(xNodeOfDeivceModel);
                        break;
                    case "AddressRange":
                        AddToDeviceRange(xNodeOfDeivceModel, _deviceRange);
                        break;
                    case "ResponseProtocol":
                        AddToProtocolSet(xNodeOfDeivceModel);
                        break;
                    case "EEPROMDataFormat":
                        _eepromValueXNavigator = xNodeOfDeivceModel;
                        break;
                    case "RefrigerantDetection":
                        this.SaveRefrigerantFactor(xNodeOfDeivceModel);
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the watched list ID and trigger value from the element's attributes; another
        /// RefrigerantDetection element overwrites them but keeps adding factors.
        /// </summary>
        private void SaveRefrigerantFactor(XPathNavigator thisElement)
        {
            this._refrigerantDetectID = thisElement.GetAttribute("ID", "");
            this._refrigerantDetectValue = thisElement.GetAttribute("Value", "");

            XPathNodeIterator valuesIter = thisElement.Select("ns:Factor", this._namespaceManager);
            
            foreach (XPathNavigator valueXNavigator in valuesIter)
            {
                string id = valueXNavigator.GetAttribute("ID", "");
                string value = valueXNavigator.Value;
                
                // Key is the factor text and value its ID, the reverse of the attribute order; a
                // repeated text throws ArgumentException.
                this._refrigerantFactorTable.Add(value, id);                
            }
        }

        /// <summary>
        /// Stores each CombineMode Format as the blank template for its ID; ParseCombine later
        /// copies it per sender address. A repeated ID throws.
        /// </summary>
        private void CreateCombineDictionary(XPathNavigator thisElement)
        {
            XPathNodeIterator iter = thisElement.Select("ns:CombineMode", _namespaceManager);
            foreach (XPathNavigator combineModeXNav in iter)
            {
                string id = combineModeXNav.GetAttribute("ID", "");
                string format = combineModeXNav.GetAttribute("Format", "");

                _combineForms.Add(id, format);
            }
        }

        /// <summary>
        /// Indexes one ResponseProtocol block by its DeviceCategory: each Mode child under a
        /// device-type and hex-mode key, and each Mode inside a SubMode under a device-type,
        /// ValueID and Type key.
        /// </summary>
        private void AddToProtocolSet(XPathNavigator thisElement)
        {            
            string deviceType = thisElement.GetAttribute("DeviceCategory", "");            

            XPathNodeIterator iterAll = thisElement.SelectChildren(XPathNodeType.Element);
            foreach (XPathNavigator xNodeOfDeivceModel in iterAll)
            {
                switch (xNodeOfDeivceModel.Name)
                {
                    case "Mode":
                        {
                            // Type is hex text that is parsed and re-formatted, so Type 01A and 1A
                            // both give the suffix 1A and collide on Add, also across
                            // ResponseProtocol blocks of the same DeviceCategory.
                            int modeType = Convert.ToInt32(xNodeOfDeivceModel.GetAttribute("Type", ""), 16);
                            string hashKey = GenerateProtocolModeHashKey(deviceType, modeType);
                            _protocolByModeTable.Add(hashKey, xNodeOfDeivceModel);
                            break;
                        }
                    case "SubMode":
                        {
                            // The SubMode's ValueID names the parent Value whose decoded result
                            // selects one of the inner Mode elements.
                            string valueId = xNodeOfDeivceModel.GetAttribute("ValueID", "");
                            
                            XPathNodeIterator valuesIter = xNodeOfDeivceModel.Select("ns:Mode", _namespaceManager);
                            foreach (XPathNavigator valueNavigator in valuesIter)
                            {
                                // valueID와 값을 이용하여 이와 매칭되는 value들을 대상으로 처리할 naviagtor를 얻어냄
                                string hashKey = GenerateProtocolSubmodeHashKey(deviceType, valueId, (valueNavigator).GetAttribute("Type", ""));
                                // The inner Mode's Type stays raw text, so it must equal the
                                // ToString form of the matched result: a calibrated 2.0 prints as
                                // 2, and a LIST value is matched by its localized text.
                                _protocolBySubModeTable.Add(hashKey, valueNavigator);
                            }

                            break;
                        }
                }
            }
        }

        #region Device Range Management Methods
        /// <summary>
        /// Maps every address from Min to Max inclusive to the range's DeviceCategory, then reports
        /// the range as a RuleEntity tree. Min 16 and Max 31 add 16 entries; Min above Max adds
        /// none but still raises the event.
        /// </summary>
        private void AddToDeviceRange(XPathNavigator thisElement, Dictionary<int, string> deviceRange)
        {            
            string deviceType = thisElement.GetAttribute("DeviceCategory", "");
            // A Value needs both Min and Max children, each holding integer text for ValueAsInt.
            int addressRangeMin = thisElement.SelectSingleNode("./ns:Min", _namespaceManager).ValueAsInt;
            int addressRangeMax = thisElement.SelectSingleNode("./ns:Max", _namespaceManager).ValueAsInt;
            
            for (int addressRangeValue = addressRangeMin; addressRangeValue <= addressRangeMax; addressRangeValue++)
            {
                // Overlapping ranges, in this or another AddressRange element, throw on the first
                // repeated address.
                deviceRange.Add(addressRangeValue, deviceType);
            }

            // Raise RuleEntityEvent
            RuleEntity addressRangeRuleEntity = new RuleEntity(thisElement.Name);
            addressRangeRuleEntity.Attributes.Add("DeviceCategory", deviceType);

            RuleEntity minRuleEntity = new RuleEntity("Min");
            minRuleEntity.Value = addressRangeMin;

            RuleEntity maxRuleEntity = new RuleEntity("Max");
            maxRuleEntity.Value = addressRangeMax;

            // Children are keyed by name, so the tree holds exactly the two entries Min and Max.
            addressRangeRuleEntity.ChildRules.Add(minRuleEntity.Name, minRuleEntity);
            addressRangeRuleEntity.ChildRules.Add(maxRuleEntity.Name, maxRuleEntity);

            // Raise RuleEvent
            if (RuleEntityReceived != null)
            {
                RuleEntityReceived(this, new RuleEntityEventArgs(addressRangeRuleEntity));
            }
        }
        #endregion

        #region Protocol Generation and Utility Methods
        
        /// <summary>
        /// Formats the mode as uppercase hex without padding, so mode 26 under device type D gives
        /// D_1A; AddToProtocolSet, CheckDecodable and ParsePacket all build mode keys through this
        /// method.
        /// </summary>
        private string GenerateProtocolModeHashKey(string deviceType, int id)
        {
            return deviceType + "_" + string.Format("{0:X}", id);
        }
        /// <summary>
        /// Joins device type, ValueID and value text with underscores, so D, 10 and 2 give D_10_2.
        /// </summary>
        private string GenerateProtocolSubmodeHashKey(string deviceType, string id, string value)
        {
            return deviceType + "_" + id + "_" + value;
        }
                
        /// <summary>
        /// Key for the per-sender copy of a combiner template; it lives in _combineForms beside the
        /// template keyed by the bare form ID.
        /// </summary>
        private string combinerKEY(string formID, string address)
        {
            return formID + "_" + address;
        }

        #endregion

        private void _tokenizer_PacketReceived(object sender, PacketReceivedEventArgs e)
        {
            // Drops packets from addresses outside every AddressRange and modes with no Mode rule
            // for that device type, so the dictionary lookups in ParsePacket find their keys.
            if (!CheckDecodable(e.SenderAddress, e.Mode))
                return;

            ParsePacket(e);
        }

        /// <summary>
        /// Decodes every Value of the packet's Mode rule in document order. A Value that is not
        /// filtered out is looked up as a SubMode key; if present, that Mode's Values are decoded
        /// the same way, and each of their results can select one more Mode whose Values are
        /// decoded without going deeper. Each decoded Value raises its own events as it goes.
        /// </summary>
        private void ParsePacket(PacketReceivedEventArgs e)
        {
            // Step 1. get proper protocol ruleset
            // Any ArgumentOutOfRange exception type should be handled as XmlProtocol omission.
            byte[] reversedByte = ReverseByte(e.Packet);
            // Bit order inside each byte is mirrored so BitArray index 0 becomes the top bit of
            // the first byte, while byte order stays as received.
            string deviceType = _deviceRange[e.SenderAddress];
            string hashKey = GenerateProtocolModeHashKey(deviceType, e.Mode);
            XPathNavigator modeNavigator = _protocolByModeTable[hashKey];

            // Step 2. get more specific protocol ruleset from BitArray by operating rule of ValueNavigator
            XPathNodeIterator valuesIter = modeNavigator.Select("./ns:Value", _namespaceManager);
            foreach (XPathNavigator valueNavigator in valuesIter)
            {
                // Null only when a NUMERIC or BOOL value fails its FilterLow or FilterHigh bound;
                // such a value raises nothing and selects no sub-mode.
                object matchedValue = ParsePacketByModeValue(valueNavigator, e.SenderAddress, e.DestAddress, deviceType, reversedByte, e.TimeStamp);
                
                if (matchedValue == null)
                {
                    continue;
                }

                // The key uses the Value's ID attribute, not an ID rewritten by ChangeEntity,
                // together with the result's text form.
                string hashKey802_804 = GenerateProtocolSubmodeHashKey(deviceType, GetID(valueNavigator), matchedValue.ToString());
                
                // Parse 802, 804 first
                if (_protocolBySubModeTable.ContainsKey(hashKey802_804))
                {
                    // Values of the selected Mode are decoded from the same mirrored packet bits
                    // as the outer level.
                    XPathNavigator valueNavigator802_804 = (XPathNavigator)_protocolBySubModeTable[hashKey802_804];
                    XPathNodeIterator valuesIter802_804 = valueNavigator802_804.Select("./ns:Value", _namespaceManager);
                    foreach (XPathNavigator valueNavigator802 in valuesIter802_804)
                    {
                        object matchedValue802 = ParsePacketByModeValue(valueNavigator802, e.SenderAddress, e.DestAddress, deviceType, reversedByte, e.TimeStamp);

                        if (matchedValue802 == null)
                        {
                            continue;
                        }

                        // A result at this level can select a further Mode, keyed the same way.
                        string hashKey801 = GenerateProtocolSubmodeHashKey(deviceType, GetID(valueNavigator802), matchedValue802.ToString());

                        // Parse 801
                        if (_protocolBySubModeTable.ContainsKey(hashKey801))
                        {
                            XPathNavigator valueNavigator801 = (XPathNavigator)_protocolBySubModeTable[hashKey801];
                            XPathNodeIterator valuesIter01 = valueNavigator801.Select("./ns:Value", _namespaceManager);
                            foreach (XPathNavigator valueNavigator01 in valuesIter01)
                            {
                                // Results at the innermost level are not used for any further
                                // lookup.
                                ParsePacketByModeValue(valueNavigator01, e.SenderAddress, e.DestAddress, deviceType, reversedByte, e.TimeStamp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes one whole error-history packet against the EEPROMDataFormat Values into a
        /// name-to-text table. Unlike ParsePacket it reads the raw bytes with no bit mirroring and
        /// no tag offset, skips ChangeEntityIf and the filters, and types other than NUMERIC, BOOL,
        /// LIST and MASK produce no entry.
        /// </summary>
        private void ParseErrorHistoryPacket(PacketReceivedEventArgs e)
        {
            byte[] packet = e.Packet;
            _eepromDataTable.Clear();

            XPathNodeIterator valuesIter = _eepromValueXNavigator.Select("./ns:Value", _namespaceManager);
            foreach (XPathNavigator valueNavigator in valuesIter)
            {
                string name = GetName(valueNavigator);
                // BitStart and BitEnd are inclusive positions in BitArray order: 0 is the lowest
                // bit of the first byte, 8 the lowest bit of the second.
                int startIndex = Convert.ToInt16(valueNavigator.GetAttribute("BitStart", ""));
                int endIndex = Convert.ToInt16(valueNavigator.GetAttribute("BitEnd", ""));

                // Extract bits of entire raw packet (serialized entire error history packet)
                BitArray value = ExtractBitsOfEERPOMPacket(startIndex, endIndex, packet);

                // Upper-casing makes Numeric and NUMERIC behave alike.
                string type = GetType(valueNavigator);
                type = type.ToUpper();
                switch (type)
                {
                    case "NUMERIC":
                    case "BOOL":
                        // Bits are read lowest first, so bits 0 to 15 over the bytes 34 and 12 hex
                        // give 1234 hex, 4660.
                        object numericData = this.ConvertToNumericOfEEPROM(value);
                        numericData = CalibrateIfCondition(valueNavigator, numericData);
                        // Conditional calibration runs before the plain Calibrate steps; the
                        // result is a double, so 25 is stored as the text 25 and fractions use the
                        // current culture's format.
                        numericData = CalibrateValue(valueNavigator, numericData);
                        string calibratedData = numericData.ToString();
                        // Dictionary.Add throws if two values in the EEPROMDataFormat resolve to
                        // the same name. The table is cleared before each packet, so a throw
                        // part-way leaves nothing for the next packet to collide with.
                        _eepromDataTable.Add(name, calibratedData);
                        break;
                    case "LIST":
                        // The raw number picks a list item, stored as its localized text.
                        int listInt = ConvertToNumericOfEEPROM(value);
                        string listData = GetListString(listInt, valueNavigator);
                        _eepromDataTable.Add(name, listData);
                        break;
                    case "MASK":
                        XPathNodeIterator maskValuesIter = valueNavigator.Select("./ns:Mask/ns:Maskitem", _namespaceManager);
                        foreach (XPathNavigator maskValueNavigator in maskValuesIter)
                        {
                            // Bit indexes the extracted field directly, lowest bit first, unlike
                            // GetMaskString, which counts from the end of a top-bit-first field.
                            int bit = Convert.ToInt16(maskValueNavigator.GetAttribute("Bit", ""));
                            // Each mask entry is stored under the Maskitem's own text rather than
                            // the Value's Name, with On or Off as its value.
                            name = maskValueNavigator.Value;
                            string maskData;
                            if (Convert.ToInt16(value[bit]) == 0)
                                maskData = "Off";
                            else
                                maskData = "On";

                            _eepromDataTable.Add(name, maskData);
                        }
                        break;
                }
            }

            // Raised even when no entry was produced, with whatever the table holds at that point.
            if (ErrorHistroyPacketParsed != null)
            {
                ErrorHistroyPacketParsed(this, new ParsedEEPROMPacketEventArgs(_eepromDataTable));
            }

            _eepromDataTable.Clear();
        }

        /// <summary>
        /// True only when the sender address lies in a loaded AddressRange and its device type has
        /// a Mode rule for this mode number, with the key formatted as in
        /// GenerateProtocolModeHashKey.
        /// </summary>
        private bool CheckDecodable(int senderAddress, int mode)
        {            
            if (_deviceRange.ContainsKey(senderAddress) == false)
            {
                return false;
            }
           
            string deviceType = _deviceRange[senderAddress];

            if (_protocolByModeTable.ContainsKey(GenerateProtocolModeHashKey(deviceType, mode)) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decodes one Value element into a DataEntity, raises it and returns its Data for sub-mode
        /// selection. NUMERIC and BOOL values go through entity rewriting, conditional and plain
        /// calibration and the filter; LIST values become localized text and may toggle refrigerant
        /// mode; MASK values become joined text plus one boolean entity per mask item.
        /// </summary>
        private object ParsePacketByModeValue(XPathNavigator valuesNavigator, int senderAddress, int destAddress, string deviceType, byte[] reversedByte, DateTime timeStamp)
        {
            DataEntity dataEntity = new DataEntity();
            dataEntity.SenderAddress = senderAddress;
            dataEntity.DestAddress = destAddress;
            dataEntity.ID = GetID(valuesNavigator);
            dataEntity.Name = GetName(valuesNavigator);
            dataEntity.Unit = GetUnit(valuesNavigator);
            dataEntity.DeviceType = deviceType;
            dataEntity.TimeStamp = timeStamp;
            dataEntity.IsFixed = GetIsFixed(valuesNavigator);

            // Step 3. Prepare using variable
            int startIndex = Convert.ToInt16(valuesNavigator.GetAttribute("BitStart", ""));
            // Positions count from the start of the payload after the tag bytes ExtractBits skips,
            // both ends inclusive, with 0 as the top bit of the first payload byte.
            int endIndex = Convert.ToInt16(valuesNavigator.GetAttribute("BitEnd", ""));

            // Step 4. Make calibrated value
            BitArray value = ExtractBits(startIndex, endIndex, reversedByte);
            // A missing SecurityClass element gives 0.
            int securityClass = GetSecurityClass(valuesNavigator);
            dataEntity.SecurityClass = securityClass;

            string type = GetType(valuesNavigator).ToUpper();

            // Type text is matched after upper-casing; any unknown text falls back to NORMAL_TYPE
            // and so also goes through calibration, filtering and the combiner step.
            switch (type) 
            {
                case "NUMERIC":
                    dataEntity.Type = DataEntityType.NORMAL_TYPE;
                    break;
                case "BOOL":
                    dataEntity.Type = DataEntityType.BOOL_TYPE;
                    break;
                case "LIST":
                    dataEntity.Type = DataEntityType.LIST_TYPE;
                    break;
                case "MASK":
                    dataEntity.Type = DataEntityType.MASK_TYPE;
                    break;
                default:
                    dataEntity.Type = DataEntityType.NORMAL_TYPE;
                    break;
            }

            switch (dataEntity.Type)
            {
                case DataEntityType.NORMAL_TYPE:
                case DataEntityType.BOOL_TYPE:
                    // Bits are read top bit first, so the field 101 gives 5.
                    dataEntity.Data = this.ConvertToNumeric(value);

                    // Entity rewriting compares the uncalibrated number, so If operands that guard
                    // a ChangeEntity are in raw units.
                    this.ChangeEntityIf(valuesNavigator, dataEntity);

                    // Conditional calibration runs first, then the Value's own Calibrate steps.
                    // For raw 250 with an If GREATERTHEN 200 holding Calibrate SUB 256, and a
                    // direct Calibrate MUL 0.5, the result is -3.
                    dataEntity.Data = this.CalibrateIfCondition(valuesNavigator, dataEntity.Data);
                    dataEntity.Data = this.CalibrateValue(valuesNavigator, dataEntity.Data);

                    // Filter bounds apply to the calibrated value; rejection skips the combiner,
                    // security options and the EntityReceived event.
                    if (!this.ApplyFilter(valuesNavigator, dataEntity.Data))
                    {
                        return null;
                    }
                    break;
                case DataEntityType.LIST_TYPE:
                    // ListValue keeps the raw number, which SecurityOptionIfCondition compares;
                    // Data holds the localized list text.
                    dataEntity.ListValue = this.ConvertToNumeric(value);
                    dataEntity.Data = this.GetListString(ConvertToNumeric(value), valuesNavigator);

                    // 냉매 지수 추출시 사용
                    if (dataEntity.ID == this._refrigerantDetectID)
                    {
                        // The comparison uses the raw list number, not its text. With trigger 3
                        // and successive values 3, 3, 1 the event fires with true on the first 3
                        // and with false on the 1.
                        if (Convert.ToInt32(this._refrigerantDetectValue) == ConvertToNumeric(value))
                        {
                            if (!this._refrigerantModeRun)
                            {
                                this._refrigerantModeRun = true;

                                if (this.DetectedRefrigerantMode != null)
                                {
                                    this.DetectedRefrigerantMode(this, new RefrigerantFactorEventArgs(this._refrigerantModeRun, this._refrigerantFactorTable));
                                }
                            }
                        }
                        else
                        {
                            // Leaving the trigger value is reported only if the mode had been
                            // reported as on.
                            if (this._refrigerantModeRun)
                            {
                                this._refrigerantModeRun = false;

                                if (this.DetectedRefrigerantMode != null)
                                {
                                    this.DetectedRefrigerantMode(this, new RefrigerantFactorEventArgs(this._refrigerantModeRun, this._refrigerantFactorTable));
                                }
                            }
                        }
                    }

                    break;
                case DataEntityType.MASK_TYPE:
                    // Data is the joined text of set bits; OnMaskEvent then raises one BOOL entity
                    // per Maskitem, set or not, before the MASK entity itself is raised below.
                    dataEntity.Data = this.GetMaskString(value, valuesNavigator);
                    
                    OnMaskEvent(value, valuesNavigator, dataEntity);
                    break;
            }

            // Apply combiner
            if (dataEntity.Type == DataEntityType.NORMAL_TYPE)
            {
                // Only NORMAL_TYPE values feed combiners; the combined entity is raised before
                // this value's own entity.
                ParseCombine(valuesNavigator, deviceType, timeStamp, dataEntity);
            }

            // Runs after calibration, so EQUAL operands compare with the calibrated value's text,
            // or with the raw number for LIST values.
            SecurityOptionIfCondition(valuesNavigator, dataEntity);
            
            if (EntityReceived != null)
            {
                this.EntityReceived(this, new DataEntityEventArgs(dataEntity));
            }

            // For NUMERIC and BOOL this is a boxed double; for LIST and MASK it is text, which
            // ParsePacket puts into the sub-mode key.
            return dataEntity.Data;
        }

        /// <summary>
        /// Maintains the security option entry for the entity's ID, which ChangeEntity may have
        /// rewritten. Each If with Operation EQUAL is checked, other operations being ignored here;
        /// a match resets the entry and maps each ConfidentialID text to the joined TargetOperation
        /// texts. When no EQUAL If matched but at least one had a TargetOperation, the entry is
        /// emptied.
        /// </summary>
        private void SecurityOptionIfCondition(XPathNavigator valuesNavigator, DataEntity thisEntity)
        {            
            XPathNodeIterator iter = valuesNavigator.Select("ns:If", this._namespaceManager);
            string value;

            bool matchedOperand = false;
            bool exsistTarget = false;

            foreach (XPathNavigator ifXNavigator in iter)
            {
                string op = ifXNavigator.GetAttribute("Operation", "");
                string operand = ifXNavigator.GetAttribute("Operand", "");

                switch (op.ToUpper())
                {
                    case "EQUAL":
                        // LIST values compare by raw number, so list value 2 matches Operand 2
                        // whatever its localized text.
                        if (thisEntity.Type == DataEntityType.LIST_TYPE)
                        {
                            value = thisEntity.ListValue.ToString();
                        }
                        else
                        {
                            value = thisEntity.Data.ToString();
                        }

                        XPathNodeIterator xpathIterTarget = ifXNavigator.Select("ns:SecurityOption/ns:TargetOperation", this._namespaceManager);
                        if (xpathIterTarget.Count > 0)
                        {
                            exsistTarget = true;
                        }

                        // Ordinal text comparison: a calibrated 1 prints as 1 and matches Operand
                        // 1 but not 1.0.
                        if (value == operand)
                        {
                            matchedOperand = true;

                            string securityOption = "";

                            // A later matching If clears the entry again, so with several matches
                            // only the last one's IDs remain.
                            if (this._securityOptionID.ContainsKey(thisEntity.ID))
                            {
                                this._securityOptionID[thisEntity.ID].Clear();
                            }
                            else
                            {
                                this._securityOptionID.Add(thisEntity.ID, new Dictionary<string, string>());
                            }

                            // All TargetOperation texts are joined with no separator into one
                            // option string shared by every ConfidentialID below.
                            foreach (XPathNavigator xNavTarget in xpathIterTarget)
                            {
                                securityOption += xNavTarget.Value;
                            }

                            XPathNodeIterator xpathIterConfidentialId = ifXNavigator.Select("ns:SecurityOption/ns:ConfidentialID", this._namespaceManager);
                            foreach (XPathNavigator xNavConfidential in xpathIterConfidentialId)
                            {
                                string originalId = xNavConfidential.Value;

                                // A ConfidentialID listed twice in one If throws
                                // ArgumentException.
                                this._securityOptionID[thisEntity.ID].Add(originalId, securityOption);
                            }
                        }

                        break;
                    default:
                        break;
                }
            }

            // Clears rather than removes, so the ID stays in the table with no entries.
            if (matchedOperand == false && exsistTarget == true)
            {
                if (this._securityOptionID.ContainsKey(thisEntity.ID))
                {
                    this._securityOptionID[thisEntity.ID].Clear();
                }
            }
        }

        /// <summary>
        /// Writes this value into the per-sender copy of its Combine form and raises the whole
        /// accumulated string as a separate entity. The copy persists across packets, so different
        /// fields or packets each fill their own character positions of one string per form and
        /// sender.
        /// </summary>
        private void ParseCombine(XPathNavigator valuesNavigator, string deviceType, DateTime timeStamp, DataEntity dataEntity)
        {
            string formID;
            string[] digits;
            string formType;

            // Only the first Combine child counts; without one, nothing happens.
            bool exists = GetCombiner(valuesNavigator, out formID, out digits, out formType);

            if (exists)
            {
                string formForCombine;

                // if contains key cused error, so cheked by _combineForms.TryGetValue
                if (_combineForms.TryGetValue(formID, out formForCombine) == true)
                {
                    // Sender address in decimal, so form F from address 32 uses key F_32, which
                    // starts as a copy of the form's template.
                    string key = combinerKEY(formID, Convert.ToString(dataEntity.SenderAddress, 10));

                    if (!_combineForms.ContainsKey(key))
                    {
                        _combineForms.Add(key, formForCombine);
                    }

                    // Data is a calibrated double here, so DEC, HEX and ASCII need a whole number;
                    // fractional text makes Convert.ToInt32 throw FormatException. Any other Type
                    // uses the double's text as is.
                    string combinedValue = dataEntity.Data.ToString();
                    if (formType == "DEC")
                    {
                        // Pads to as many digits as there are positions: Digits 1/2/3 with value 7
                        // gives 007, and HEX with value 26 gives 01A.
                        string fm = "{0:D" + Convert.ToString(digits.Length) + "}";
                        combinedValue = string.Format(fm, Convert.ToInt32(combinedValue));

                    }
                    else if (formType == "HEX")
                    {
                        string fm = "{0:X" + Convert.ToString(digits.Length) + "}";
                        combinedValue = string.Format(fm, Convert.ToInt32(combinedValue));
                    }
                    else if (formType == "ASCII")
                    {
                        // Produces a single character, 65 giving A, so only a Digits list with one
                        // position can be filled from it.
                        int value = Convert.ToInt32(combinedValue);
                        combinedValue = Convert.ToChar(value).ToString();
                    }

                    char[] templete = _combineForms[key].ToCharArray();
                    // Character i of the formatted value goes to template position Digits[i];
                    // template ---- with Digits 1/2/3 and value 007 yields -007. Characters past
                    // the Digits count are dropped, so 1234 in three positions writes 123.
                    for (int i = 0; i < digits.Length; ++i)
                    {
                        int k = Convert.ToInt16(digits[i]);

                        templete[k] = combinedValue.ToString()[i];
                    }

                    _combineForms[key] = new string(templete);

                    DataEntity d = new DataEntity();
                    d.SenderAddress = dataEntity.SenderAddress;
                    d.DestAddress = dataEntity.DestAddress;
                    d.ID = formID;
                    d.Name = formID;
                    d.TimeStamp = timeStamp;
                    d.DeviceType = deviceType;
                    string data = _combineForms[key];
                    // An accumulated string exactly equal to E000 is reported as empty data; any
                    // other string is reported as built.
                    if (data == "E000")
                    {
                        d.Data = "";
                    }
                    else
                    {
                        d.Data = data; // energy, fault code is only formated string
                    }

                    // Raise event
                    if (EntityReceived != null)
                    {
                        this.EntityReceived(this, new DataEntityEventArgs(d));
                    }
                }
            }
        }

        /// <summary>
        /// Maps a raw list number to localized text by scanning every Listitem: a value attribute
        /// is a single decimal number or an inclusive range such as 10~19, and a later matching
        /// item overrides an earlier one. When nothing matched, or the matched text is empty, the
        /// first DefaultValue is used if present.
        /// </summary>
        private string GetListString(int value, XPathNavigator thisNavigator)
        {
            XPathNodeIterator keyIter = thisNavigator.Select("./ns:List/ns:Listitem", _namespaceManager);

            string result = string.Empty;

            //Not set value check
            foreach (XPathNavigator keyValueNavigator in keyIter)
            {
                if (keyValueNavigator.GetAttribute("value", "") != string.Empty)
                {
                    string arrString = keyValueNavigator.GetAttribute("value", "");
                    
                    if (arrString.Contains("~"))
                    {
                        //split ~
                        string[] strRange = arrString.Split('~');
                        // Range ends go through Convert.ToInt16, so they must be decimal numbers
                        // within the short range; bad text here throws, unlike the single-value
                        // branch below.
                        int intStart = Convert.ToInt16(strRange[0], 10);
                        int intEnd = Convert.ToInt16(strRange[1], 10);
                        if (value <= intEnd && value >= intStart)
                            result = GetLocalizedValueFromNameElement(keyValueNavigator);
                    }
                    else
                    {
                        // A single value that does not parse is skipped, so that item never
                        // matches.
                        try
                        {
                            if (value == Convert.ToInt16(arrString))
                                result = GetLocalizedValueFromNameElement(keyValueNavigator);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // default value
            if (result == string.Empty)
            {
                keyIter = thisNavigator.Select("./ns:List/ns:DefaultValue", _namespaceManager);
                if (keyIter.Count > 0)
                {
                    keyIter.MoveNext();
                    result = GetLocalizedValueFromNameElement(keyIter.Current);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds slash-terminated text from set mask bits: items with a nonzero Priority come
        /// first in ascending priority, then the rest in document order. Set bits A with Priority
        /// 2, B with Priority 1 and C with none give B/A/C/. Two set bits with the same nonzero
        /// Priority throw ArgumentException from the SortedList. With no set bit the first
        /// DefaultValue, if any, is returned.
        /// </summary>
        private string GetMaskString(BitArray value, XPathNavigator thisNavigator)
        {
            SortedList<int, string> bitMap = new SortedList<int, string>();
            XPathNodeIterator keyIter = thisNavigator.Select("./ns:Mask/ns:Maskitem", _namespaceManager);

            string result = string.Empty;
            string priorityResult = string.Empty;
            foreach (XPathNavigator keyValueNavigator in keyIter)
            {
                // Bit counts from the lowest end of the top-bit-first field: in an 8-bit field Bit
                // 0 is index 7 and Bit 7 is index 0.
                int index = value.Length - 1 - Convert.ToInt16(keyValueNavigator.GetAttribute("Bit", ""));
                int priority = 0;
                if (keyValueNavigator.GetAttribute("Priority", "") != string.Empty)
                    priority = Convert.ToInt16(keyValueNavigator.GetAttribute("Priority", ""));
                if (value[index] == true)
                {
                    string localizedValue = GetLocalizedValueFromNameElement(keyValueNavigator);
                    if (priority != 0)
                    {
                        bitMap.Add(priority, localizedValue);
                    }
                    else
                    {
                        result = result + localizedValue + "/";
                    }
                }
            }

            foreach (KeyValuePair<int, string> bitValue in bitMap)
            {
                priorityResult = priorityResult + bitValue.Value + "/";
            }

            result = priorityResult + result;

            // default value
            if (result == string.Empty)
            {
                keyIter = thisNavigator.Select("./ns:Mask/ns:DefaultValue", _namespaceManager);
                if (keyIter.Count > 0)
                {
                    keyIter.MoveNext();
                    result = GetLocalizedValueFromNameElement(keyIter.Current);
                }
            }
            return result;
        }

        /// <param name="thisNavigator">NameElementNavigator</param>
        /// <returns>Localized value from Name element</returns>
        public string GetLocalizedValueFromNameElement(XPathNavigator thisNavigator)
        {
            // A ResourceID attribute takes precedence and is resolved through LocalText; the
            // inline String children are used only when it is absent or empty.
            string resourceID = thisNavigator.GetAttribute("ResourceID", "");

            if (resourceID != string.Empty)
            {
                return LocalText.GetInstance().GetDomainText(resourceID);
            }
            else
            {
                // if no matched language then get not localized value
                string twoLetterISOLanguagename = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                // The current UI culture's two-letter code, such as en, selects the String child;
                // without a match the String with no Language attribute is used, so that fallback
                // must exist for the Value read below to find a node.
                XPathNavigator languageSpecificNavigator = thisNavigator.SelectSingleNode("child::ns:String[@Language='" + twoLetterISOLanguagename + "']", _namespaceManager);

                if (languageSpecificNavigator == null)
                {
                    languageSpecificNavigator = thisNavigator.SelectSingleNode("child::ns:String[not(@Language)]", _namespaceManager);
                }

                return languageSpecificNavigator.Value;
            }
        }

        /// <summary>
        /// Raises a BOOL entity for every Maskitem, set or not, named by its localized text and
        /// identified by its ID attribute, with the same bit numbering as GetMaskString.
        /// </summary>
        private void OnMaskEvent(BitArray value, XPathNavigator thisNavigator, DataEntity dataEntity)
        {
            XPathNodeIterator keyIter = thisNavigator.Select("./ns:Mask/ns:Maskitem", _namespaceManager);

            foreach (XPathNavigator keyValueNavigator in keyIter)
            {
                DataEntity d = new DataEntity();
                d.SenderAddress = dataEntity.SenderAddress;
                d.DestAddress = dataEntity.DestAddress;
                d.DeviceType = dataEntity.DeviceType;
                d.ID = keyValueNavigator.GetAttribute("ID", "");
                d.TimeStamp = dataEntity.TimeStamp;
                int index = value.Length - 1 - Convert.ToInt16(keyValueNavigator.GetAttribute("Bit", ""));

                d.Name = GetLocalizedValueFromNameElement(keyValueNavigator);

                // Convert.ToInt16 on a bool gives 1 for a set bit and 0 otherwise.
                d.Data = Convert.ToInt16(value[index]);
                d.Type = DataEntityType.BOOL_TYPE;

                if (EntityReceived != null)
                {
                    this.EntityReceived(this, new DataEntityEventArgs(d));
                }
            }
        }

        /// <summary>
        /// Text of the first Name child, used as the entity name and as the error-history table
        /// key.
        /// </summary>
        private string GetName(XPathNavigator thisNavigator)
        {
            XPathNodeIterator nameIter = thisNavigator.Select("./ns:Name", _namespaceManager);
            nameIter.MoveNext();
            string name = nameIter.Current.Value;
            return name;
        }

        /// <summary>
        /// Returns 0 when there is no SecurityClass child; otherwise its text must be an integer.
        /// </summary>
        private int GetSecurityClass(XPathNavigator thisNavigator)
        {
            XPathNodeIterator nameIter = thisNavigator.Select("./ns:SecurityClass", _namespaceManager);

            if (nameIter.Count == 0)
            {
                return 0;
            }
            else
            {
                nameIter.MoveNext();
                return nameIter.Current.ValueAsInt;
            }
        }

        /// <summary>
        /// Text of the first Type child; callers upper-case it before matching.
        /// </summary>
        private string GetType(XPathNavigator thisNavigator)
        {
            XPathNodeIterator typeIter = thisNavigator.Select("./ns:Type", _namespaceManager);
            typeIter.MoveNext();
            string type = typeIter.Current.Value;
            return type;
        }

        /// <summary>
        /// The Unit text is turned into a Measure by MeasureConverter.
        /// </summary>
        private Measure GetUnit(XPathNavigator thisNavigator)
        {
            XPathNodeIterator unitIter = thisNavigator.Select("./ns:Unit", _namespaceManager);
            unitIter.MoveNext();
            string type = unitIter.Current.Value;
            return MeasureConverter.ConvertToValueUnit(type);
        }

        // CheckProtocolSpec => Value element have to must id, A type And Name
        private string GetID(XPathNavigator thisNavigator)
        {
            // Checked only in debug builds; ParsePacket passes Value elements at every level.
            Debug.Assert(thisNavigator.Name == "Value");
            string id = thisNavigator.GetAttribute("ID", "");
            return id;
        }

        /// <summary>
        /// Missing or unparsable IsFixed yields false, because TryParse sets its output to false on
        /// failure; true and True both parse.
        /// </summary>
        private bool GetIsFixed(XPathNavigator thisNavigator)
        {
            string isFixed = thisNavigator.GetAttribute("IsFixed", "");
            bool result;

            bool.TryParse(isFixed, out result);

            return result;
        }

        /// <summary>
        /// Reads only the first Combine child: ID names the form, Digits is a slash-separated list
        /// of template positions such as 1/2/3, and Type is upper-cased so dec and DEC match.
        /// </summary>
        private bool GetCombiner(XPathNavigator thisNavigator, out string formID, out string[] digits, out string formType)
        {
            formID = null;
            digits = null;
            formType = null;

            XPathNodeIterator combinerIter = thisNavigator.Select("./ns:Combine", _namespaceManager); //CombinerNode
            if (combinerIter.Count > 0)
            {
                combinerIter.MoveNext();
                XPathNavigator combinerNav = combinerIter.Current;

                formID = combinerNav.GetAttribute("ID", "");
                string ds = combinerNav.GetAttribute("Digits", "");
                digits = ds.Split(new char[] { '/'});
                formType = combinerNav.GetAttribute("Type", "");
                formType = formType.ToUpper();

                return true;
            }
            return false;
        }

        /// <summary>
        /// DataEntity를 Attribute로 지정된 Value로 변경
        /// </summary>
        private void ChangeEntity(XPathNavigator thisNavigator, DataEntity dataEntity)
        {
            // Applies every ChangeEntity child of the If in document order, so a later child for
            // the same field wins.
            XPathNodeIterator keyIter = thisNavigator.Select("ns:ChangeEntity", _namespaceManager);

            string field;

            foreach (XPathNavigator keyValueNavigator in keyIter)
            {
                field = keyValueNavigator.GetAttribute("Field", "");
                field = field.ToUpper();

                // Field is matched after upper-casing and only ID and SENDERADDRESS are handled;
                // other fields are ignored.
                switch (field)
                {
                    case "ID":
                        dataEntity.ID = keyValueNavigator.Value.ToString();
                        break;
                    case "SENDERADDRESS":
                        // The new address must be integer text; it changes the combiner key and
                        // the address in raised events, but not the device type already chosen.
                        dataEntity.SenderAddress = int.Parse(keyValueNavigator.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Applies every Calibrate child in document order to a running double, so order matters:
        /// raw 300 with MUL 0.1 then SUB 5 gives 25, while SUB 5 then MUL 0.1 gives 29.5. Unknown
        /// operations are skipped, DIV by zero yields infinity rather than an exception, and
        /// SUBSTITUTION replaces the running value.
        /// </summary>
        private object CalibrateValue(XPathNavigator thisNavigator, object value)
        {
            XPathNodeIterator keyIter = thisNavigator.Select("ns:Calibrate", _namespaceManager);

            double calibratedValue = Convert.ToDouble(value);

            string operation;
            double operand;

            foreach (XPathNavigator keyValueNavigator in keyIter)
            {
                operation = keyValueNavigator.GetAttribute("Operation", "");
                // Invariant culture means the operand's decimal separator is a point whatever the
                // UI culture.
                operand = double.Parse(keyValueNavigator.Value, System.Globalization.CultureInfo.InvariantCulture);

                switch (operation.ToUpper())
                {
                    case "ADD":
                    case "ADDITION":
                        calibratedValue += operand;
                        break;
                    case "SUB":
                    case "SUBTRACT":
                        calibratedValue -= operand;
                        break;
                    case "MUL":
                    case "MULTIPLY":
                        calibratedValue *= operand;
                        break;
                    case "DIV":
                    case "DIVISION":
                        calibratedValue /= operand;
                        break;
                    case "SUBSTITUTION":
                        calibratedValue = operand;
                        break;
                }
            }

            return calibratedValue;
        }

        /// <summary>
        /// Checks every If against the uncalibrated number and applies its ChangeEntity children
        /// when the condition holds. For NUMERIC and BOOL values each If's Operation must be
        /// GREATERTHEN, EQUAL or LOWERTHAN after upper-casing, and its Operand must parse as a
        /// number; anything else throws.
        /// </summary>
        private void ChangeEntityIf(XPathNavigator valuesNavigator, DataEntity dataEntity)
        {
            XPathNodeIterator keyIter = valuesNavigator.Select("ns:If", _namespaceManager);

            // The number is fixed for the whole loop, so each condition sees the same raw value
            // even after an earlier If rewrote the ID.
            double value = Convert.ToDouble(dataEntity.Data);
            string operation;
            string op;
            double operand;
                
            foreach (XPathNavigator ifNavigator in keyIter)
            {
                op = ifNavigator.GetAttribute("Operation", "");
                op = op.ToUpper();

                operation = ifNavigator.GetAttribute("Operand", "");
                operand = double.Parse(operation, System.Globalization.CultureInfo.InvariantCulture);

                switch (op)
                {
                    case "GREATERTHEN":
                        if (value > operand)
                        {
                            this.ChangeEntity(ifNavigator, dataEntity);
                        }
                        break;
                    case "EQUAL":
                        if (value == operand)
                        {
                            this.ChangeEntity(ifNavigator, dataEntity);
                        }
                        break;
                    case "LOWERTHAN":
                        if (value < operand)
                        {
                            this.ChangeEntity(ifNavigator, dataEntity);
                        }
                        break;
                    default:
                        throw new System.ApplicationException("Not implemented condition operation");
                }
            }
        }

        /// <summary>
        /// Same conditions as ChangeEntityIf, but a matching If applies its own Calibrate children.
        /// The running value is updated as it goes, so a later If is tested against the result of
        /// earlier ones: raw 250 with If GREATERTHEN 200 subtracting 256 leaves -6, and a following
        /// If LOWERTHAN 0 then matches too.
        /// </summary>
        private object CalibrateIfCondition(XPathNavigator valuesNavigator, object value)
        {
            XPathNodeIterator keyIter = valuesNavigator.Select("ns:If", _namespaceManager);

            double doubleValue = Convert.ToDouble(value);

            string operation;
            string op;
            double operand;

            foreach (XPathNavigator ifNavigator in keyIter)
            {
                op = ifNavigator.GetAttribute("Operation", "");
                op = op.ToUpper();

                operation = ifNavigator.GetAttribute("Operand", "");
                operand = double.Parse(operation, System.Globalization.CultureInfo.InvariantCulture);

                switch (op)
                {
                    case "GREATERTHEN":
                        if (doubleValue > operand)
                        {
                            // CalibrateValue returns a boxed double, so this unboxing cast holds.
                            doubleValue = (double)CalibrateValue(ifNavigator, doubleValue);
                        }
                        break;
                    case "EQUAL":
                        if (doubleValue == operand)
                        {
                            doubleValue = (double)CalibrateValue(ifNavigator, doubleValue);
                        }
                        break;
                    case "LOWERTHAN":
                        if (doubleValue < operand)
                        {
                            doubleValue = (double)CalibrateValue(ifNavigator, doubleValue);
                        }
                        break;
                    default:
                        throw new System.ApplicationException("Not implemented condition operation");
                }
            }

            return doubleValue;
        }

        /// <summary>
        /// Return whether value is inside filter range
        /// </summary>
        private bool ApplyFilter(XPathNavigator valuesNavigator, object data)
        {
            // data must be a boxed double, as CalibrateValue returns; a boxed int here would make
            // the cast throw.
            double value = (double)data;

            XPathNodeIterator keyIter = valuesNavigator.Select("ns:FilterLow", _namespaceManager);
            double filterLow;
            foreach (XPathNavigator filterNavigator in keyIter)
            {
                filterLow = filterNavigator.ValueAsDouble;
                // Bounds are inclusive: a value equal to FilterLow or FilterHigh passes, and every
                // bound element present must hold.
                if (value < filterLow)
                {
                    return false;
                }
            }

            keyIter = valuesNavigator.Select("ns:FilterHigh", _namespaceManager);
            double filterHigh;
            foreach (XPathNavigator filterNavigator in keyIter)
            {
                filterHigh = filterNavigator.ValueAsDouble;
                if (value > filterHigh)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the bits as an unsigned number with the last index weighing 1, so bits 1, 0, 1
        /// give 5. A field of 32 or more bits with bit weight 2 to the 31st set makes
        /// Convert.ToInt32 throw OverflowException.
        /// </summary>
        private int ConvertToNumeric(BitArray bits)
        {
            int result = 0;
            int j = 0;
            for (int i = bits.Length - 1; i >= 0; i--, j++)
            {
                result += bits[i] ? Convert.ToInt32(Math.Pow(2.0, j)) : 0;
            }

            return result;
        }

        //reverse없이 0bit부터 읽어옴
        private int ConvertToNumericOfEEPROM(BitArray bits)
        {
            // Index 0 weighs 1, matching BitArray's own order over the raw bytes, so bits 1, 0, 0
            // give 1.
            int result = 0;
            int j = 0;
            for (int i = 0; i < bits.Length; i++)
            {
                result += bits[i] ? Convert.ToInt32(Math.Pow(2.0, j)) : 0;
                j++;
            }
            return result;
        }

        /// <summary>
        /// Mirrors the bit order inside every byte and keeps byte order: A0 hex, 10100000, becomes
        /// 05 hex, so BitArray index 0 then holds the original top bit.
        /// </summary>
        private byte[] ReverseByte(byte[] bytes)
        {
            List<byte> result = new List<byte>();
            foreach (byte b in bytes)
            {
                // BitArray puts bit 0 at the lowest bit of the byte, so swapping index i with 7
                // minus i reverses the byte.
                BitArray bits = new BitArray(new byte[] { b });

                int i = 0, j = 7;
                while (i < j)
                {
                    bool tmp = bits[i];
                    bits[i] = bits[j];
                    bits[j] = tmp;
                    i++; j--;
                }

                byte[] reverseByte = new byte[1];
                bits.CopyTo(reverseByte, 0);
                result.Add(reverseByte[0]);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Return BitArray what extract between startIndex and endIndex of packet
        /// </summary>
        /// <param name="startIndex">start index</param>
        /// <param name="endIndex">end index</param>
        /// <param name="data">packet</param>
        /// <returns>extracted data as BitAray</returns>
        /// information series space should be diverse
        /// the first 3 byte of tag info is not include
        /// tag series length is 6, a/c is 7 and ez is 4
        /// 
        /// why? protocol.xml generation was selected information series space doing 
        /// is because former information byte is the tag data
        private BitArray ExtractBits(int startIndex, int endIndex, byte[] data)
        {            
                // BitStart 0 thus reads BitArray index 24, the top bit of the fourth byte after
                // mirroring.
                startIndex += 24;   // Former tag's length
                endIndex += 24; 
                
            List<bool> tmpResult = new List<bool>();
            // A BitEnd past the packet makes the indexer below throw ArgumentOutOfRangeException,
            // which propagates out of ParsePacket.
            BitArray allData = new BitArray(data);

            for (int bitIndex = startIndex; bitIndex <= endIndex; bitIndex++)
            {
                tmpResult.Add(allData[bitIndex]);
            }

            return new BitArray(tmpResult.ToArray()); ;
        }
        
        /// <summary>
        /// Cuts an inclusive bit range from the raw bytes with no offset or mirroring. If the range
        /// runs past the packet end the exception is caught and the bits read so far are returned:
        /// over 2 bytes, BitStart 8 and BitEnd 23 give 8 bits.
        /// </summary>
        private BitArray ExtractBitsOfEERPOMPacket(int startIndex, int endIndex, byte[] data)
        {
            List<bool> tmpResult = new List<bool>();
            BitArray allData = new BitArray(data);

            try
            {
                for (int bitIndex = startIndex; bitIndex <= endIndex; bitIndex++)
                {
                    tmpResult.Add(allData[bitIndex]);
                }
            }
            catch (Exception)
            {
                Debug.WriteLine("");
            }

            return new BitArray(tmpResult.ToArray()); ;
        }

        private byte[] GetBufferProtocolXml(string fileName)
        {
            FileStream f = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            byte[] result = new byte[f.Length];
            // A single Read call is assumed to fill the whole buffer. The stream is closed before
            // decryption, which may throw.
            f.Read(result, 0, result.Length);
            f.Close();

            // Returns the file unchanged when its UTF-8 text contains both the opening and closing
            // root tag, otherwise the CryptoAES.Decrypt result; the test is a text search, not an
            // XML parse.
            string contentString = Encoding.UTF8.GetString(result);
                        
            if (contentString.Contains("<RS485Protocol") && contentString.Contains("</RS485Protocol>"))
            {
                f.Close();
                return result;
            }
            else
            {
                byte[] decryptedResult = CryptoAES.Decrypt(result, ProtocolParser.CRYPTO_SHARED_KEY);
                f.Close();
                return decryptedResult;
            }
        }        

        private void _tokenizer_EntireErrorHistoryPacketReceived(object sender, PacketReceivedEventArgs e)
        {
            // Error-history packets skip CheckDecodable and go straight to decoding.
            ParseErrorHistoryPacket(e);
        }

        /// <summary>
        /// Called by the validating reader during Initialize; throwing here stops the protocol load
        /// at the first reported schema issue.
        /// </summary>
        private void ValidationErrorEventHandler(object sender, ValidationEventArgs e)
        {
            // Throw exception
            throw new NotImplementedException("Protocol Parsing schema error");
        }
    }
}
