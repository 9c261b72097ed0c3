/*
 * Keeps a floating icon visible until the player data key StopOnPDK exists. It then stores false
 * under StopOnPDK + "_floating", so the icon stays hidden on later loads.
 */
using UnityEngine;

[System.Serializable]
public class FloatingIcon : MonoBehaviour {
	
	[Tooltip("Required PDK to cause this icon to be displayed or not")]
	public string StopOnPDK;
	
	private Transform _transform;
	
	private GameDataManager gameDataManager;
	
	private bool isIconVisible = true;
	
	private float stopOnPDKCounter;
	
	public void Awake() {
		_transform = this.transform;
		
		gameDataManager = GameDataManager.GetInstance();	
	}
	
	public void Start () {
		// The icon is visible by default when nothing has been stored.
		isIconVisible = gameDataManager.GetPlayerData(StopOnPDK + "_floating", true);
	}
	public bool IsIconVisible() {
		return isIconVisible;
	}
	
	public void Update() {
		if (isIconVisible) {
			// The key is checked about every 0.743 s instead of every frame; once the icon is
			// hidden, Update stops checking.
			if (stopOnPDKCounter>0.743f) {
				stopOnPDKCounter = 0;
				if (gameDataManager.HasPlayerDataValue(StopOnPDK)) {
					isIconVisible = false;
					gameDataManager.SetPlayerData(StopOnPDK + "_floating", isIconVisible);
				}
			}
			
			stopOnPDKCounter += Time.deltaTime;
		}
	}
}
