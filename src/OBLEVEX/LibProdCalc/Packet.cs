/*
 * Ordered string map passed between callers and calculators, which writes and reads itself as flat
 * XML: one element per entry, named by the key, with the value in a Data attribute. Entries keep
 * the order in which their keys were first set.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Security;
using System.Text;
using System.Xml;

namespace Library
{
	public class Packet
	{
		private	OrderedDictionary	m_data;

		public Packet()
		{
			m_data = new OrderedDictionary();
		}

		public string this[string a_name]
		{
			get
			{
				// A missing key reads as an empty string, so SampleCalc's Length check also covers
				// absent keys.
				return m_data.Contains(a_name)?(string)m_data[a_name]:string.Empty;
			}
			set
			{
				m_data[a_name] = value;
			}
		}

		public void Import(Packet a_packet)
		{
			foreach (DictionaryEntry entry in a_packet.m_data)
			{
				// Existing keys are overwritten in place, and new ones are appended in the
				// source's order.
				m_data[entry.Key] = entry.Value;
			}
		}

		public void Reset()
		{
			m_data.Clear();
		}

		public string MarkupOut(bool a_root)
		{
			StringBuilder	text;

			text = new StringBuilder();
			foreach (DictionaryEntry entry in m_data)
			{
				// Keys are not escaped, so they must be valid XML names to read back; Premium =
				// 45.66 gives <Premium Data="45.66" />.
				text.Append("<" + entry.Key + " Data=\"" + SecurityElement.Escape((string)entry.Value) + "\" />\r\n");
			}
			return a_root?"<Packet>\r\n" + text + "</Packet>\r\n":text.ToString();
		}

		public void MarkupIn(string a_xml, string a_root)
		{
			XmlDocument		doc;

			doc = new XmlDocument();
			doc.LoadXml(a_xml);
			// Merges into the existing entries without clearing them and skips non-element
			// children; a root name that does not match the document makes doc[a_root] null and
			// throws.
			foreach (XmlNode node in doc[a_root].ChildNodes)
			{
				if (node is XmlElement) m_data[node.Name] = ((XmlElement)node).GetAttribute("Data");
			}
		}
	}
}
