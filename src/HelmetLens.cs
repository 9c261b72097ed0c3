/// <summary>
/// A component with no behaviour; its only method, Main, is empty.
/// </summary>
[System.Serializable]
public class HelmetLens : UnityEngine.MonoBehaviour
{
	public virtual void Main ()
	{
	}
}
