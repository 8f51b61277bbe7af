/*
 * Holds one table value together with its routing addresses, name, unit, kind, model, security
 * settings and arrival time. Every property is a plain read-write wrapper over its field, with no
 * checks and no change notification, so whoever fills the entity keeps it consistent.
 */
using System;
using System.Text;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Table 정보를 구성하는 기본 객체입니다.
    /// </summary>
    public class DataEntity
    {
        /// <summary>
        /// These fields are initialised here rather than in the constructor: the security class
        /// starts at 0, the list value at -1, and the entity starts as not fixed.
        /// </summary>
        private int _securityClass = 0;
        private int _listValue = -1;
        private bool _isFixed = false;

        /// <summary>
        /// ID and Name start as empty strings and both addresses start at -1. DeviceType and
        /// SecurityOptionTarget are left null, so anyone reading those two must handle null.
        /// TimeStamp starts at DateTime.MinValue, which is earlier than any real arrival time.
        /// </summary>
        public DataEntity()
        {
            _id = "";
            _senderAddress = -1;
            _destAddress = -1;
            _data = null;
            _name = "";
            _unit = Measure.None;
            _type = DataEntityType.NUMERIC;
            _timeStamp = DateTime.MinValue;
        }

        public bool IsFixed
        {
            get { return _isFixed; }
            set { _isFixed = value; }
        }
        /// <summary>
        /// 출력과 출력표시의 Unique ID
        /// </summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Data가 입력된 시각, 데이터갱신에 사용합니다.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public int SenderAddress
        {
            get { return _senderAddress; }
            set { _senderAddress = value; }
        }
        public int DestAddress
        {
            get { return _destAddress; }
            set { _destAddress = value; }
        }
        public object Data
        {
            get { return _data; }
            set { _data = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public Measure Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }
        /// <summary>
        /// 디바이스나 인버터의 Model명으로 프로토콜 문서 Parser에서 제공됩니다.
        /// </summary>
        public string DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }
        public DataEntityType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// 보안가드에 의한 순차조립 표시요청의 보안 등급
        /// </summary>
        public int SecurityClass
        {
            get { return _securityClass; }
            set { _securityClass = value; }
        }


        public int ListValue
        {
            get { return _listValue; }
            set { _listValue = value; }
        }

        public string SecurityOptionTarget
        {
            get { return _securityOptionTarget; }
            set { _securityOptionTarget = value; }
        }

        /// <summary>
        /// Builds a one-line summary of ID, sender, destination, name and data only; unit, type,
        /// timestamp and the security fields are left out. A null Data prints nothing after its
        /// label, e.g. "ID : A1   Sender : 3   Destination : -1   Name : T   Data : ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ID : " + _id);
            sb.Append("   Sender : " + _senderAddress);
            sb.Append("   Destination : " + _destAddress);
            sb.Append("   Name : " + _name);
            sb.Append("   Data : " + (_data != null ? _data.ToString() : ""));

            return sb.ToString();
        }

        private string _securityOptionTarget;
        private string _id;
        private int _senderAddress;
        private int _destAddress;
        private string _deviceType; 
        private DateTime _timeStamp;
        private object _data;
        private string _name;
        private Measure _unit;
        private DataEntityType _type;
    }
}
