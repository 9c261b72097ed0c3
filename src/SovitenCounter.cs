/*
 * Keeps a child "Needle" pointing toward the scene object named OldLabMotherboard1, using the
 * horizontal direction between this object and that board. Awake caches the needle, the board, the
 * player's helmet and the audio manager. Update refreshes the needle's rotation at a throttled
 * rate.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SovitenCounter : MonoBehaviour
{
    private Transform _transform; // Cached transform
    private GameDataManager gameDataManager;
    private AudioManager audioManager;

    private PlayerHelmet playerHelmet;

    private Transform needle;
    private Transform board;

    private float counter;

    void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();

        Transform t = GameObject.FindWithTag("Player").transform;
        PlayerManager playerManager = (PlayerManager)t.GetComponent(typeof(PlayerManager));
        playerHelmet = playerManager.GetPlayerHelmet();

        audioManager = AudioManager.GetInstance();

        needle = _transform.Find("Needle");
        board = GameObject.Find("OldLabMotherboard1").transform;
    }

    public void Start() { }

    public IEnumerator Activate()
    {
        yield return null;
    }

    void Update()
    {
        // The counter rises by 10 per second and resets past 1, so the needle is re-aimed about
        // every 0.1 s.
        if (counter > 1)
        {
            counter = 0;

            Vector3 dir = board.position - transform.position;
            // Heading in the XZ plane measured from +Z: a direction of (1, 0, 1) gives 45 degrees.
            float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

            // The heading is applied as a world-space Z rotation, turning the needle in its dial
            // plane.
            needle.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
        else
            counter += Time.deltaTime * 10f;
    }

    public Transform GetRootTransform(Transform t)
    {
        // Walks up the parents and stops at the top of the hierarchy or just below a parent tagged
        // PropsCuller.
        return t.parent && !t.parent.CompareTag("PropsCuller") ? GetRootTransform(t.parent) : t;
    }

    void OnCollisionEnter(Collision col)
    {
        Transform rt = GetRootTransform(col.transform);
    }

    public void Main() { }
}
