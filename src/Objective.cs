

/// <summary>
/// Holds an objective's text and level set, both fixed by the constructor.
/// </summary>
public class Objective {

	public Objective(eLevelSet levelSet, string text){
		this.text = text;
		this.levelSet = levelSet;
	}

	public string text { get; private set; }
	public eLevelSet levelSet { get; private set;}

}
