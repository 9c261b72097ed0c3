/*
 * Defines a spherical music zone whose finished state is saved in GameDataManager against its
 * GameObject. Start loads that state and, in critter mode, takes a snapshot of the Health of every
 * EnemyCritter inside the sphere's bounds. CanPlay chooses one rule: critter mode plays while any
 * snapshotted critter lives and marks the zone finished once none does; otherwise
 * StartByPlayerDataKey, when set, gates playback. SetPlayed, CanStopByPDKs, IsPositionInDistance
 * and GetTargetVolume let another component decide when to play, stop and fade the clip.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
[UnityEngine.RequireComponent(typeof(UnityEngine.SphereCollider))]
[UnityEngine.RequireComponent(typeof(GameDataSerializable))]
public class NarrativeMusicZone : UnityEngine.MonoBehaviour {
    public UnityEngine.AudioClip MusicClip;
    public float MaxVolume = 1.0f;
    public float Pitch = 1.0f;
    /// <summary>
    /// When false, SetPlayed leaves the zone unfinished, so the music can play again.
    /// </summary>
    public bool PlayOnce = true;
    /// <summary>
    /// StopByPlayerDataKeys is only read by HasStopByPDKs and CanStopByPDKs; CanPlay never consults
    /// it.
    /// </summary>
    [UnityEngine.Header("Music by Player Data Key")]
    [UnityEngine.Tooltip("Music stops once all these player data keys are true. For location and narrative based, there should always be a value here to indicate the player has accomplished something.")]
    public string[] StopByPlayerDataKeys;

    [UnityEngine.Tooltip("If provided, music does not play until this player data key is true. Otherwise, music will play. Useful for end game scenarios where the same location can play a different theme to provide motivation.")]
    public string StartByPlayerDataKey;

    [UnityEngine.Header("Music by Critter Combat")]
    [UnityEngine.Tooltip("Music stops once all critters in the nearby area are dead. Bypasses player data key based music zones above.")]
    public bool StopByEnemyCritterDeath;

    // Private
    private UnityEngine.Transform _transform;
    private UnityEngine.SphereCollider _collider;
    /// <summary>
    /// Persisted through SetFinishedPlaying and restored in Start, so a finished zone stays
    /// finished across loads.
    /// </summary>
    private bool finishedPlaying = false;
    private GameDataManager gameDataManager;
    /// <summary>
    /// Without a clip, CanPlay skips every rule and returns true.
    /// </summary>
    private bool hasAudio = false;
    private Health[] healths;

    public virtual void Awake() {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        this._collider = _transform.GetComponent(typeof(UnityEngine.SphereCollider)) as UnityEngine.SphereCollider;
        if (MusicClip) hasAudio = true;
    }

    public virtual void Start() {
        finishedPlaying = gameDataManager.GetData(_transform.gameObject, false);
        // Ignore raycast on triggers
        _transform.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Ignore Raycast");
        // Taken once at Start, so critters that enter the zone later never keep the music going.
        if (StopByEnemyCritterDeath) healths = GetNearbyCritterHealth();
    }

    /// <summary>
    /// Uses the axis-aligned bounds of the sphere, so critters in the box corners outside the
    /// sphere are counted too.
    /// </summary>
    public virtual Health[] GetNearbyCritterHealth() {
        List<Health> critterHealths = new List<Health>();
        UnityEngine.GameObject[] enemyCritters = UnityEngine.GameObject.FindGameObjectsWithTag("EnemyCritter");
        UnityEngine.Transform critterTransform;
        Health health;
        foreach (UnityEngine.GameObject critter in enemyCritters) {
            critterTransform = critter.GetComponent(typeof(UnityEngine.Transform)) as UnityEngine.Transform;
            health = critter.GetComponent(typeof(Health)) as Health;
            if (this._collider.bounds.Contains(critterTransform.position)) critterHealths.Add(health);
        }
        return critterHealths.ToArray();
    }

    public virtual bool HasStopByPDKs() {
        return (StopByPlayerDataKeys != null && StopByPlayerDataKeys.Length > 0);
    }

    /// <summary>
    /// True only when every key has a value; a null or empty list gives false.
    /// </summary>
    public virtual bool CanStopByPDKs() {
        if (StopByPlayerDataKeys != null && StopByPlayerDataKeys.Length > 0) {
            int pdkCount = 0;
            for (int i = 0; i < StopByPlayerDataKeys.Length; i++) {
                if (gameDataManager.HasPlayerDataValue(StopByPlayerDataKeys[i])) pdkCount++;
            }
            return pdkCount == StopByPlayerDataKeys.Length;
        }
        return false;
    }

    public virtual bool CanPlay() {
        if (hasAudio) {
            // while enemy critters nearby are alive, the music plays until they're all dead
            if (StopByEnemyCritterDeath) {
                // A missing snapshot or an empty one finishes the zone at once, since no living
                // critter is found.
                if (healths != null) {
                    foreach (Health hlth in healths) {
                        if (!hlth.IsDead()) {
                            return true;
                        }
                    }
                    SetFinishedPlaying();
                    return false;
                }
                else {
                    SetFinishedPlaying();
                    return false;
                }
            }
            else if (!string.IsNullOrEmpty(this.StartByPlayerDataKey)) {
                return (bool)gameDataManager.HasPlayerDataValue(this.StartByPlayerDataKey);
            }
            // otherwise, just play the music
        }
        return true;
    }

    public virtual void SetPlayed() {
        if (PlayOnce) SetFinishedPlaying();
    }

    public virtual void SetFinishedPlaying() {
        finishedPlaying = true;
        gameDataManager.SetData(_transform.gameObject, finishedPlaying);
    }

    public virtual bool IsFinishedPlaying() {
        return finishedPlaying;
    }

    public virtual bool IsPositionInDistance(UnityEngine.Vector3 pos) {
        return this._collider.bounds.Contains(pos);
    }

    /// <summary>
    /// Gives 1 at the centre and falls off linearly to 0 at the scaled radius, going negative
    /// beyond it. For example, radius 10 with x scale 2 is 20, so a distance of 5 gives 0.75.
    /// MaxVolume is not applied here.
    /// </summary>
    public virtual float GetTargetVolume(UnityEngine.Vector3 pos) {
        float radius = this._collider.radius * transform.localScale.x;
        float distance = UnityEngine.Vector3.Distance(_transform.position, pos);
        return 1.0f - (distance / radius);
    }

    private UnityEngine.SphereCollider gizmosCollider;

    /// <summary>
    /// Draws the sphere in yellow at 10% opacity, scaled by the x scale only.
    /// </summary>
    public virtual void OnDrawGizmos() {
        if (!this.gizmosCollider) this.gizmosCollider = transform.GetComponent(typeof(UnityEngine.SphereCollider)) as UnityEngine.SphereCollider;
        if (this.gizmosCollider) {
            UnityEngine.Gizmos.color = UnityEngine.Color.yellow;
            float transparency = 0.1f;
            UnityEngine.Color color = UnityEngine.Gizmos.color;
            color.a = transparency;
            UnityEngine.Gizmos.color = color;
            UnityEngine.Gizmos.DrawWireSphere(this.transform.position, this.gizmosCollider.radius * this.transform.localScale.x);
        }
        UnityEngine.Gizmos.DrawIcon(transform.position, "NarrativeMusicZone.png", true);
    }
}
