/// <summary>
/// Stops the ionEmulsifier when use ends; starting use does nothing.
/// </summary>
[System.Serializable]
public class IonItemToolListener : ItemToolListener
{
	public IonEmulsifier ionEmulsifier;
	
	public virtual void StartUsing()
	{
	}

	public virtual void StopUsing()
	{
		ionEmulsifier.Stop();
	}
}
