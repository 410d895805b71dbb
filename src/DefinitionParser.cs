// The game's reader of definitions XML files (System.Xml).
using System.Collections;
using System.Xml;

/// <summary>
/// Reads the plain format: a root element holding &lt;object name id&gt; entries, each with
/// &lt;attribute name value/&gt;, child objects and &lt;level num&gt; entries that hold attributes.
/// </summary>
public class DefinitionParser {
	private ArrayList definitions = new ArrayList();

	/// <summary>
	/// The top-level definitions in file order.
	/// </summary>
	public ArrayList Definitions {
		get { return definitions; }
	}

	public void Parse(string xml) {
		XmlDocument document = new XmlDocument();
		document.LoadXml(xml);
		definitions.Clear();
		foreach(XmlNode node in document.DocumentElement.ChildNodes) {
			if(node.Name == "object") {
				definitions.Add(ParseObject((XmlElement)node));
			}
		}
	}

	public int GetTotalChildren() {
		return definitions.Count;
	}

	private static Definition ParseObject(XmlElement element) {
		Definition def = new Definition(element.GetAttribute("name"));
		string id = element.GetAttribute("id");
		def.Id = id.Length == 0 ? 0 : int.Parse(id);
		ReadContent(element, def);
		return def;
	}

	private static void ReadContent(XmlElement element, Definition def) {
		foreach(XmlNode node in element.ChildNodes) {
			XmlElement child = node as XmlElement;
			if(child == null) {
				continue;
			}
			if(child.Name == "attribute") {
				def.AttributeMap[child.GetAttribute("name")] = child.GetAttribute("value");
			} else if(child.Name == "object") {
				def.ChildObjectMap[child.GetAttribute("name")] = ParseObject(child);
			} else if(child.Name == "level") {
				ObjectLevelDefinition level = new ObjectLevelDefinition(child.GetAttribute("num"));
				ReadContent(child, level);
				def.LevelArray.Add(level);
			}
		}
	}
}
