/*
 * Removes this pickup through GameDataManager once it falls below y = -100, checked every frame.
 */
using System;
using UnityEngine;

[Serializable]
public class PickUpCollision : MonoBehaviour
{
	private PlayerManager playerManager;
	
	private Transform _transform;
	
	private GameDataManager gameDataManager;

    public PickUpCollision()
	{
	}

    public virtual void Awake()
    {
        _transform = transform;
    }

    public virtual void Start()
    {
        // An object tagged Player must exist when Start runs.
        GameObject gameObject = UnityEngine.GameObject.FindGameObjectWithTag("Player");
        playerManager = (PlayerManager)gameObject.GetComponent(
            typeof(PlayerManager));
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual void Update()
    {
        if (enabled)
        {
            if (!(_transform.position.y >= -100f))
            {
                gameDataManager.RemoveFromGame(_transform.gameObject);
            }
        }
    }
 }
