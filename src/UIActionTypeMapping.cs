using System;

/// <summary>
/// One row of Activatable.Activatables: a behaviour type and the UIAction prompt shown for an
/// object that carries it. KeyOption takes the first row whose type is on the object.
/// </summary>
[Serializable]
public class UIActionTypeMapping
{
	public Type type;

	public UIAction uiAction;

	public UIActionTypeMapping(Type type, UIAction uiAction)
	{
		this.type = type;
		this.uiAction = uiAction;
	}
}
