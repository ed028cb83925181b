// Stand-in for Smart Localization 2's LanguageDataHandler: the texts of one language read from resx
// XML (<data name="KEY"><value>text</value></data>).
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace SmartLocalization
{
    internal class LanguageDataHandler
    {
        readonly Dictionary<string, string> m_Texts = new Dictionary<string, string>();

        public IEnumerable<string> Keys { get { return m_Texts.Keys; } }

        public bool Load(string resxData)
        {
            try
            {
                m_Texts.Clear();
                foreach (var data in XDocument.Parse(resxData).Descendants("data"))
                    m_Texts[(string)data.Attribute("name")] = (string)data.Element("value") ?? "";
                return true;
            }
            catch (XmlException e)
            {
                Debug.LogError("LanguageDataHandler: " + e.Message);
                return false;
            }
        }

        public string GetTextValue(string key)
        {
            string text;
            return m_Texts.TryGetValue(key, out text) ? text : null;
        }
    }
}
