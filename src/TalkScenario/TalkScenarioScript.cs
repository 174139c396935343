/*
 * Parses scenario XML into head and body node lists. Each node exposes its tag, attributes, text
 * with the player's name filled in, and the resource path its tag and attributes refer to.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UniLinq;

namespace TalkScenario {
	public class TalkScenarioScript {

		public IEnumerable<TalkScenarioScriptNode> Head { get; private set; }
		public IEnumerable<TalkScenarioScriptNode> Body { get; private set; }
		public IEnumerable<TalkScenarioScriptNode> Elements { get; private set; }

		public TalkScenarioScript(string xml) {
			var d = new XmlDocument();
			// A null resolver keeps LoadXml from fetching external DTDs or entities.
			d.XmlResolver = null;
			d.LoadXml(xml);
			this.Head = d.SelectNodes("/scenario/head/*").OfType<XmlElement>().Select(x => new TalkScenarioScriptNode(x)).ToArray();
			this.Body = d.SelectNodes("/scenario/body/*").OfType<XmlElement>().Select(x => new TalkScenarioScriptNode(x)).ToArray();
			// Head nodes come before body nodes, each in document order.
			this.Elements = Head.Concat(Body);
		}

	}

	public class TalkScenarioScriptNode {

		public XmlElement Element { get; private set; }
		public string TagName { get { return Element.Name; } }
		public Dictionary<string, string> Attribute { get; private set; }
		/// <summary>
		/// The element text is used as a format string whose {0} becomes the player's name, read on
		/// each access.
		/// </summary>
		public string Text { get { return string.Format(Element.InnerText, PlayerData.Status.Name); } }

		public TalkScenarioScriptNode(XmlElement element) {
			this.Element = element;
			this.Attribute = element.Attributes.OfType<XmlAttribute>().ToDictionary(x => x.Name, x => x.Value);
		}

		public string GetResourcePath() {
			// Only background, chara and p tags map to a path, and only when their src or voice
			// attribute exists; all other cases give null.
			switch (this.TagName) {
			case "background":
				return this.Attribute.ContainsKey("src") ? string.Format("Story/Background/{0}", this.Attribute["src"]) : null;
			case "chara":
				return this.Attribute.ContainsKey("src") ? string.Format("Story/Character/{0}", this.Attribute["src"]) : null;
			case "p":
				return this.Attribute.ContainsKey("voice") ? string.Format("Voice/{0}", this.Attribute["voice"]) : null;
			default:
				return null;
			}
		}

	}

}
