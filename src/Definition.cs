using System.Collections;

/// <summary>
/// Key and Id come from the object's name and id. AttributeMap holds its attributes (a missing
/// key reads null), ChildObjectMap its child objects by name and LevelArray its level entries in
/// order, so level N is LevelArray[N - 1].
/// </summary>
public class Definition {
	private string key;
	private int id;
	private Hashtable attributeMap = new Hashtable();
	private Hashtable childObjectMap = new Hashtable();
	private ArrayList levelArray = new ArrayList();

	public Definition(string key) {
		this.key = key;
	}

	public string Key {
		get { return key; }
		set { key = value; }
	}

	public int Id {
		get { return id; }
		set { id = value; }
	}

	public Hashtable AttributeMap {
		get { return attributeMap; }
		set { attributeMap = value; }
	}

	public Hashtable ChildObjectMap {
		get { return childObjectMap; }
	}

	public ArrayList LevelArray {
		get { return levelArray; }
	}

	/// <summary>
	/// Null when the attribute is absent, so float.Parse of a missing value throws an
	/// ArgumentException.
	/// </summary>
	public string GetAttributeValue(string name) {
		object value = attributeMap[name];
		return value == null ? null : value.ToString();
	}

	public bool HasAttribute(string name) {
		return attributeMap.ContainsKey(name);
	}

	public void SetAttributeValue(string name, string value) {
		attributeMap[name] = value;
	}
}
