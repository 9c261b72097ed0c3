/*
 * Gives a scene object a GUID and checks one second after start that the GUID is set. The editor
 * sets the GUID through EditorGenerateGUID, which locks it after the first assignment.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class GameDataSerializable : MonoBehaviour
{
	[SerializeField]
	[Header("This script must be part of the prefab for GameData/Reset GUIDs to work")]
	[Tooltip("The GUID for this object in the scene")]
	public string GUID;

	[SerializeField]
	[Tooltip("Set this to true if the generated GUID should be saved with the prefab, otherwise the GUID will be reset if Apply is pressed")]
	public bool LockGUID;

	[Tooltip("If set to true, clicking Apply on the prefab will not override GUID")]
	[SerializeField]
	public bool EditorSaveLockGUID;

	private Transform _transform;

	public virtual void Awake()
	{
		_transform = ((Component)this).transform;
	}

	/// <summary>
	/// Because of the one-second wait, a GUID assigned during that time still passes the check.
	/// </summary>
	public virtual IEnumerator Start()
	{
		yield return new WaitForSeconds(1f);
		if (string.IsNullOrEmpty(GUID))
		{
			throw new UnityException("Missing GUID for " + _transform.name);
		}
	}

	/// <summary>
	/// Only the first call while unlocked takes effect: it sets LockGUID, so later calls keep the
	/// stored GUID.
	/// </summary>
	public virtual void EditorGenerateGUID(string guid)
	{
		if (!LockGUID)
		{
			GUID = guid;
			LockGUID = true;
		}
	}

	public virtual void Main()
	{
	}

}
