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
		foreach(XmlElement element in document.DocumentElement.ChildNodes) {
			definitions.Add(ParseObject(element));
		}
	}

	public int GetTotalChildren() {
		return definitions.Count;
	}

	private static Definition ParseObject(XmlElement element) {
		Definition def = new Definition(element.GetAttribute("name"));
		def.Id = int.Parse(element.GetAttribute("id"));
		ReadContent(element, def);
		return def;
	}

	private static void ReadContent(XmlElement element, Definition def) {
		foreach(XmlElement child in element.ChildNodes) {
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
