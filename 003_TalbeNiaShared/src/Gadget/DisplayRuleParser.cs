/*
 * Reads a display rule XML file, validating it against a schema loaded from the application
 * folder. Each GadgetFrame element under the DisplayRule root becomes a GadgetFrame object, and
 * the frame's gadget child elements become gadgets. These objects are handed out through the
 * GadgetFrameCreated and GadgetCreated events rather than returned, and a frame is announced
 * before its gadgets. A current navigator is moved onto each frame and then onto each gadget
 * element before that object is built, and Select and SelectSingleNode resolve relative to it. The
 * namespace manager binding the ns prefix is static, so the static helpers use whatever the latest
 * Parse call of any instance set.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

namespace TalbeNia.Shared.Gadget
{
	/// <summary>
	/// GadgetFrame, GadgetBase 객체에 담긴 runtime에 필요한 정보및 출력방법 정보를 
	/// XML로 만들어진 표시 규칙 파일로부터 읽어들입니다.
	/// </summary>
	public class DisplayRuleParser
	{
        /// <summary>
        /// GadgetFrame이 만들어질 때 발생.
        /// </summary>
        public event EventHandler<CreateContentEventArgs<GadgetFrame>> GadgetFrameCreated;
        /// <summary>
        /// 완성된 GadgetFrame에  들어가는 Gadget이 만들어질 때 발생.
        /// </summary>
        public event EventHandler<CreateContentEventArgs<GadgetBase>> GadgetCreated;

        /// <summary>
        /// Position shared with the objects under construction; it moves as parsing proceeds and is
        /// set to null by the validation handler.
        /// </summary>
        private XPathNavigator _currentNavigator;
        /// <summary>
        /// Reset to true at each Parse and cleared by any schema validation error; Parse returns
        /// this value.
        /// </summary>
        private bool _parsingSuccess;

        /// <summary>
        /// 현재 처리되고 있는 UNode의 XPathNavigator
        /// </summary>
        public XPathNavigator CurrentNavigator
        {
            get { return _currentNavigator; }
            set { _currentNavigator = value; }
        }

		public XPathNodeIterator Select(string xpath)
		{
			return _currentNavigator.Select(xpath, _namespaceManager);
		}
		public XPathNavigator SelectSingleNode(string xpath)
		{
			return _currentNavigator.SelectSingleNode(xpath, _namespaceManager);
		}

        /// <summary>
        /// 기본적으로 유효성 검사를 거친 파일만 DisplayRule 에 손이 갈수 있도록 하지만, 
        /// 만에 하나라도 유효하지 않은 파일이 피씨에 남아있을수 있으니 이중으로 파서단에서도 검사를 하도록 함.
        /// </summary>
        /// <param name="targetFilePath"></param>
        /// <returns></returns>
        public bool Parse(string targetFilePath)
        {
            _parsingSuccess = true;

            XmlSchemaSet sc = new XmlSchemaSet();
            // The schema is added under the same namespace that the ns prefix is bound to below,
            // so the file's elements must be in that namespace for the XPath queries to find them.
            sc.Add("urn:AirKitRuleSchema", Application.StartupPath + @"\.\Projects\RuleScript\AirKitRuleSchema.xsd");
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas = sc;
            settings.ValidationEventHandler += new ValidationEventHandler(ValidationErrorEventHandler);
            XmlReader xmlReader = XmlReader.Create(targetFilePath, settings);

            // Validation runs while XPathDocument consumes the reader, so
            // ValidationErrorEventHandler fires here. Errors only log and clear _parsingSuccess,
            // and the frame walk below still runs, which is why the return value carries the
            // result.
            XPathDocument xPathDocument = new XPathDocument(xmlReader);
            xmlReader.Close();
            // Reassigned after loading, which also replaces the null set by a validation error.
            _currentNavigator = xPathDocument.CreateNavigator();

            _namespaceManager = new XmlNamespaceManager(_currentNavigator.NameTable);
            _namespaceManager.AddNamespace("ns", "urn:AirKitRuleSchema");

			// Root로는 "DisplayRule" 엘레먼트 하나만, 
			// 그 밑에 "GadgetFrame" 엘레먼트들이 있습니다.
			XPathNodeIterator gadgetFrameIterator = _currentNavigator.Select("/ns:DisplayRule/ns:GadgetFrame", _namespaceManager);
			foreach (XPathNavigator frameNav in gadgetFrameIterator)
			{
				// Each frame becomes the current node before CreateGadgetFrame, which relies on
				// _currentNavigator pointing at a GadgetFrame element.
				_currentNavigator = frameNav;
				CreateGadgetFrame();
			}

            return _parsingSuccess;
        }
        private static XmlNamespaceManager _namespaceManager;

        /// <summary>
        /// 현재 위치한 노드는 "GadgetFrame" 엘레먼트.
        /// </summary>
        private void CreateGadgetFrame()
        {
            // The frame receives the parser while _currentNavigator still points at the
            // GadgetFrame element.
            GadgetFrame gadgetFrame = new GadgetFrame(this);

            XPathNavigator navigator = _currentNavigator.SelectSingleNode("./ns:Name", _namespaceManager);
			
			// Pre-Localization		
			string preTitle = GetLocalizedValueFromNameElement(navigator);
			gadgetFrame.Title = preTitle;
                        
			// Raised before any gadget is built, so subscribers receive the frame before any
			// gadget whose ParentFrame points to it.
			if (GadgetFrameCreated != null)
			{
				GadgetFrameCreated(this, new CreateContentEventArgs<GadgetFrame>(gadgetFrame));
			}

            // Every element child is visited, including Name. Elements other than the three gadget
            // kinds below fall through the switch and produce nothing.
            XPathNodeIterator iter = _currentNavigator.SelectChildren(XPathNodeType.Element);
			foreach (XPathNavigator navElem in iter)
			{
                GadgetBase gadget = null;

                // Gadget constructors receive the parser with the current node on their own
                // element. After the loop the current node is left on the last child, and Parse
                // then moves it to the next frame from its own iterator.
                _currentNavigator = navElem;
				switch (navElem.Name)
				{
                    case "PairTableGadget":
                        gadget = new PairTableGadget(this);
                        gadget.ParentFrame = gadgetFrame; 
                        if (GadgetCreated != null)
                        {
                            GadgetCreated(this, new CreateContentEventArgs<GadgetBase>(gadget));
                        }
                        break;
                    // The TableGadget element is built as a ColumnTableGadget.
                    case "TableGadget":
                        gadget = new ColumnTableGadget(this);
                        gadget.ParentFrame = gadgetFrame;
                        if (GadgetCreated != null)
                        {
                            GadgetCreated(this, new CreateContentEventArgs<GadgetBase>(gadget));
                        }
                        break;
                    case "ImageGadget":
                        gadget = new ImageGadget(this);
                        gadget.ParentFrame = gadgetFrame;
                        if (GadgetCreated != null)
                        {
                            GadgetCreated(this, new CreateContentEventArgs<GadgetBase>(gadget));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Logs the exception text with its line and position through SystemLogger and marks the
        /// parse as failed; parsing is not aborted.
        /// </summary>
        private void ValidationErrorEventHandler(object sender, ValidationEventArgs e)
        {
            string strError = e.Exception + "  Line : " + e.Exception.LineNumber.ToString() 
                + "  Position : " + e.Exception.LinePosition;
            SystemLogger.WriteLine(strError, false);
            _currentNavigator = null;

            _parsingSuccess = false;
        }
        /// <summary>
        /// "ResourceID" attribute가 있으면 DomainText를, 없으면 현재 culture의 언어에 맞는 String 요소의 값을 반환합니다.
        /// </summary>
        /// <param name="thisNavigator">"Name" Element 혹은 "TableColumn" element의 XPathNavigator</param>
        public static string GetLocalizedValueFromNameElement(XPathNavigator thisNavigator)
        {
            //Check "ResourceID" attribute with 'DomainText'
			string resourceId = thisNavigator.GetAttribute("ResourceID", "");
			// GetAttribute returns an empty string when ResourceID is absent, so only a non-empty
			// id takes the domain text route.
			if (resourceId != string.Empty)
			{
				return LocalText.GetInstance().GetDomainText(resourceId);
			}
			//현재 culture에 지정한 언어의 인식자와 일치하는 Language attribute를 가지고 있나
			string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
			XPathNavigator localizedNavigator = thisNavigator.SelectSingleNode("child::ns:String[@Language='" + language + "']", _namespaceManager);
			// Falls back to a String child without a Language attribute. The element needs one of
			// these two String forms for a value to be returned.
			if (localizedNavigator == null)
			{
                // 해당언어가 없는 경우 default 문자열 태깅
                localizedNavigator = thisNavigator.SelectSingleNode("child::ns:String[not(@Language)]", _namespaceManager);
			}

			return localizedNavigator.Value;
		}

		/// <summary>
		/// 주어진 navigator는 "TableAppearance" element의 XPathNavigator입니다.
		/// </summary>
		/// <param name="thisNavigator">"TableAppearance" element의 XPathNavigator</param>
		public static TableAppearance GetTableAppearance(XPathNavigator thisNavigator)
        {
			// Checked only in debug builds; release builds read whatever node is passed.
			Debug.Assert(thisNavigator.LocalName == "TableAppearance");

            TableAppearance appearance = new TableAppearance();

			// Each missing child gets a default: false for VerticalHeader and ColumnAutoFit, and
			// -1 for RowHeight. Present values are read as XML booleans (true, false, 1, 0) and as
			// integers.
			XPathNavigator dataNavigator = thisNavigator.SelectSingleNode("child::ns:VerticalHeader", _namespaceManager);
			if (dataNavigator != null) {
				appearance.VerticalHeader = dataNavigator.ValueAsBoolean;
			}
			else {
				appearance.VerticalHeader = false;
			}

			dataNavigator = thisNavigator.SelectSingleNode("child::ns:ColumnAutoFit", _namespaceManager);
			if (dataNavigator != null) {
				appearance.ColumnAutoFit = dataNavigator.ValueAsBoolean;
			}
			else {
				appearance.ColumnAutoFit = false;
			}

			dataNavigator = thisNavigator.SelectSingleNode("child::ns:RowHeight", _namespaceManager);
			if (dataNavigator != null) {
				appearance.RowHeight = dataNavigator.ValueAsInt;
			}
			else {
				appearance.RowHeight = -1;
			}

			return appearance;
        }

		/// <summary>
		/// 주어진 navigator는 "CardViewAppearance" element의 XPathNavigator입니다.
		/// </summary>
		/// <param name="thisNavigator">"CardViewAppearance" element의 XPathNavigator</param>
		public static CardViewAppearance GetCardViewAppearance(XPathNavigator thisNavigator)
		{
			Debug.Assert(thisNavigator.LocalName == "CardViewAppearance");

            CardViewAppearance appearance = new CardViewAppearance();

			// Same defaulting as GetTableAppearance: ApplyCardView is false, and LabelWidth and
			// CellWidth are -1 when their child element is missing.
			XPathNavigator dataNavigator = thisNavigator.SelectSingleNode("child::ns:ApplyCardView", _namespaceManager);
			if (dataNavigator != null)
			{
				appearance.ApplyCardView = dataNavigator.ValueAsBoolean;
			}
			else {
				appearance.ApplyCardView = false;
			}

			dataNavigator = thisNavigator.SelectSingleNode("child::ns:LabelWidth", _namespaceManager);
			if (dataNavigator != null) {
				appearance.LabelWidth = dataNavigator.ValueAsInt;
			}
			else {
				appearance.LabelWidth = -1;
			}

			dataNavigator = thisNavigator.SelectSingleNode("child::ns:CellWidth", _namespaceManager);
			if (dataNavigator != null) {
				appearance.CellWidth = dataNavigator.ValueAsInt;
			}
			else {
				appearance.CellWidth = -1;
			}


			return appearance;
		}
    }
}
