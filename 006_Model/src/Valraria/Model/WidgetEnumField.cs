/*
 * Holds one field's list of widget objects and converts it to and from XML. ToXml writes each
 * widget as a Widget element with Key, Action, Row, Title and Settings children. ParseXml reads
 * that same shape back and builds each widget through the field's schema.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace Valraria.Model
{
    public class WidgetEnumField : MxListEnum<IWidgetObject>, IWidgetEnumField
    {
        private WidgetEnumSchema _schema;

        public WidgetEnumSchema Schema
        {
            get { return _schema; }
            protected set { _schema = value; }
        }

        public override string DisplayValue
        {
            get { return null; }
        }

        public WidgetEnumField(WidgetEnumSchema sch)
        {
            Schema = sch;
        }

        public string ToXml()
        {
            XElement root = new XElement("Widgets");
            // Each item is cast to WidgetObject, so an item of any other IWidgetObject type throws
            // InvalidCastException.
            foreach (WidgetObject widget in this)
            {
                XElement widgetElement = new XElement("Widget");
                // Every child is written even when its value is missing, as an empty element, so
                // ParseXml finds all five children in output from this method.
                if (widget.Key.HasValue)
                    widgetElement.Add(new XElement("Key", widget.Key.Value));
                else
                    widgetElement.Add(new XElement("Key"));
                if (widget.Property<IStringValue>("Action").HasValue)
                    widgetElement.Add(new XElement("Action", widget.Property<IStringValue>("Action").Value));
                else
                    widgetElement.Add(new XElement("Action"));
                if (widget.Property<IntegerField>("Row").HasValue)
                    widgetElement.Add(new XElement("Row", widget.Property<IntegerField>("Row").Value));
                else
                    widgetElement.Add(new XElement("Row"));
                if (widget.Property<IStringValue>("Title").HasValue)
                    widgetElement.Add(new XElement("Title", widget.Property<IStringValue>("Title").Value));
                else
                    widgetElement.Add(new XElement("Title"));
                // The Settings XML is stored as text content, so it is escaped rather than nested
                // as elements.
                if (widget.Property<XmlField>("Settings").HasValue)
                    widgetElement.Add(new XElement("Settings", XmlSchema.XmlToString(widget.Property<XmlField>("Settings").Value)));
                else
                    widgetElement.Add(new XElement("Settings"));

                root.Add(widgetElement);
            }
            return XmlSchema.XmlToString(new XDocument(new XDeclaration("1.0", "utf-8", null), root));
        }

        public void ParseXml(string xml)
        {
            // The list is emptied first, so parsing replaces the contents rather than appending to
            // them.
            Clear();
            XDocument doc = XmlSchema.StringToXml(xml);

            var nodes = doc.XPathSelectElements("/Widgets/Widget");

            foreach (var node in nodes)
            {
                IWidgetObject widget = Schema.CreateObject<WidgetObject>();
                // The TryParse result is not checked, so the widget is added either way. A missing
                // Key, Action, Title or Settings child throws NullReferenceException.
                widget.Key.TryParse(node.Element("Key").Value);
                widget.Property<IStringValue>("Action").Value = node.Element("Action").Value;

                // Row is set only when the element has content, so an empty Row stays without a
                // value. Non-numeric text makes int.Parse throw.
                if (!node.Element("Row").IsEmpty)
                    widget.Property<IntegerField>("Row").Value = int.Parse(node.Element("Row").Value);

                widget.Property<IStringValue>("Title").Value = node.Element("Title").Value;

                widget.Property<XmlField>("Settings").Value = XmlSchema.StringToXml(node.Element("Settings").Value);

                Add(widget);
            }
        }
    }
}
