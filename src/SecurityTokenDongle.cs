/*
 * Shows a pin code on a child text label: Awake caches the label and the shared data manager, then
 * Start looks up the code for the Inspector-set entry name and displays it.
 */
using System;
using TMPro;
using UnityEngine;

[Serializable]
public class SecurityTokenDongle : MonoBehaviour
{
	// Inspector
	public string PinEntryName = "hibernation_maintenance_locker";

	// Variables
	private Transform _transform;

	private TextMeshProUGUI textLabel;

	private GameDataManager gameDataManager;


	public virtual void Awake()
	{
		_transform = base.transform;
		// Needs a child at "Canvas/ImageLabel" with a TextMeshProUGUI; otherwise Find returns null
		// and this line throws.
		textLabel = (TextMeshProUGUI) _transform.Find("Canvas/ImageLabel").GetComponent(typeof(TextMeshProUGUI));
		gameDataManager = GameDataManager.GetInstance();
	}

	public virtual void Start()
	{
		textLabel.text = KeyCodeManager.GetPinCode(PinEntryName, gameDataManager);
	}

}
