/*
 * Plain records: one parsed description entry, and the formatted title and page text.
 */
using System;

[Serializable]
public class DatagraphObject {

	public String prefabName;
	public String name;
	public String[] descriptions;
	public float value;
}

[Serializable]
public class DatagraphData {

	public String titleText;
	public String pageDescriptionText;
}
