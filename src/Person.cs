/*
 * Holds a character's profile fields and a currency balance that is persisted through
 * GameDataManager under a key built from the GameDataSerializable GUID. Awake caches the
 * components, Start loads the balance with startingCurrency as the fallback, and every add or
 * subtract writes the new balance back.
 */
using UnityEngine;

[System.Serializable]
public class Person : MonoBehaviour
{
	public string Name;

	public int EmployeeNumber;

	public string ShortBio;

	public string LongBio;

	private int startingCurrency = 33915;

	public AudioClip[] FavoriteSongs;

	private Transform _transform;

	private float localCurrency;

	private GameDataManager gameDataManager;

	private GameDataSerializable gameDataSerializable;

	public virtual void Awake()
	{
		this._transform = transform;
		this.gameDataManager = GameDataManager.GetInstance();
		this.gameDataSerializable = (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));
	}

	public virtual string GetCurrencyGUID()
	{
		return gameDataSerializable.GUID + "_localcurrency";
	}

	public virtual string GetPersonGUID()
	{
		return gameDataSerializable.GUID + "_person";
	}

	public virtual void Start()
	{
		// Until this runs, GetLocalCurrency and HasLocalCurrency see the field's default of zero.
		this.localCurrency = gameDataManager.GetData(GetCurrencyGUID(), startingCurrency);
	}
	
	/// <summary>
	/// This only checks the balance; SubtractLocalCurrency does not call it.
	/// </summary>
	public virtual bool HasLocalCurrency(float amount)
	{
		return localCurrency >= amount;
	}

	public virtual void SubtractLocalCurrency(float amount)
	{
		this.localCurrency -= amount;
		this.gameDataManager.SetData(GetCurrencyGUID(), this.localCurrency);
	}

	public virtual void AddLocalCurrency(float amount)
	{
		this.localCurrency += amount;
		this.gameDataManager.SetData(GetCurrencyGUID(), this.localCurrency);
	}

	public virtual float GetLocalCurrency()
	{
		return localCurrency;
	}
}
