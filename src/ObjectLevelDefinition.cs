/// <summary>
/// LevelNum is the level as text; "-1" marks the placeholder of a level not owned yet.
/// </summary>
public class ObjectLevelDefinition : Definition {
	public ObjectLevelDefinition(string levelNum) : base(levelNum) {
	}

	public string LevelNum {
		get { return Key; }
	}
}
