/*
 * Runs a timed quarterback passing drill. Start finds the ball and player, loads the stored best
 * stats and starts WaitForWhistle. WaitForWhistle resets the ball, starts the UpdateScoreText
 * countdown and sends each lineman, receiver and defender on its routes. Catches and interceptions
 * arrive through ScoreCatch and ScoreInterception, and WaitToReset re-spots the ball and actors
 * after a play and counts an attempt. When the clock ends, routes stop, a higher QBR is saved as
 * the new best, and WatchForRestart waits for button 0 to zero the stats and rerun the cycle.
 */
using UnityEngine;
using System;
using Rewired;
using System.Collections;
using UnityEngine.UI;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class VR_QBGame : MonoBehaviour
{
    /// <summary>
    /// Copied into PlayerManager.ThrowPowerModifier once in Start, so later edits take effect only
    /// if applied again.
    /// </summary>
    public float QBArmStrength = 750f;
    public Transform Field;
    public Text ScoreText;
    public Text HighScoreText;
    public VR_OL[] OL;
    public VR_WR[] WR;
    public VR_DB[] DB;
    public Collider PlayerWall;
    public AudioClip WhistleSound;
    public AudioClip CrowdSound;
    private Transform vrBall;
    private Player replayer;
    private Transform player;
    private Transform _transform;
    private PlayerManager playerManager;
    private Vector3 playerStartPosition;
    private GameDataManager gameDataManager;
    private float hsQBR;
    private int hsTDs;
    private int hsTotalYards;
    private int hsAttempts;
    private int hsCatches;
    private int hsInts;
    private AudioSource vrAudio;
    private bool running;
    /// <summary>
    /// Attempts and catches are floats so the completion percentage in UpdateScoreText divides in
    /// floating point.
    /// </summary>
    private float attempts;
    private float catches;
    private int interceptions;
    private int tds;
    private float yards;
    private float totalyards;
    private float guiXOffset;
    private float guiYOffset;
    /// <summary>
    /// Countdown clock in seconds, read by IsPlaying and WaitToReset and set back to 120 by
    /// RestartGame.
    /// </summary>
    private int secs = 120;

    public virtual void Awake()
    {
        _transform = transform;

        // Rewired player 0, whose button 0 triggers a restart in WatchForRestart.
        replayer = ReInput.players.GetPlayer(0);
    }

    public virtual void Start()
    {
        // Objects tagged VRBall and Player must exist when Start runs.
        vrBall = (Transform)GameObject.FindWithTag("VRBall").GetComponent(typeof(Transform));
        player = GameObject.FindGameObjectWithTag("Player").transform;
        playerStartPosition = player.position;
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerManager.ThrowPowerModifier = QBArmStrength;

        gameDataManager = GameDataManager.GetInstance();

        AudioManager manager = AudioManager.GetInstance();
        vrAudio = manager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_vr");
        vrAudio.clip = WhistleSound;

        // Default 0 stands for no stored best; these keys are rewritten together at the end of
        // UpdateScoreText.
        hsQBR = gameDataManager.GetPlayerData("vr1_hs_qbr", 0f);
        hsTDs = gameDataManager.GetPlayerData("vr1_hs_tds", 0);
        hsTotalYards = gameDataManager.GetPlayerData("vr1_hs_yards", 0);
        hsAttempts = gameDataManager.GetPlayerData("vr1_hs_attempts", 0);
        hsCatches = gameDataManager.GetPlayerData("vr1_hs_catches", 0);
        hsInts = gameDataManager.GetPlayerData("vr1_hs_interceptions", 0);
        UpdateHighScoreText();

        StartCoroutine(WaitForWhistle());
    }

    /* End Init Methods */
    /** Begin Core Methods */
    public virtual void UpdateHighScoreText()
    {
        string tmpHighScoreString = string.Empty;
        // A stored record is saved only when it beats the previous hsQBR, which starts at 0, so
        // any existing record is above 0.
        if(hsQBR > 0)
        {
            // Evaluates left to right as catches divided by attempts; for example, 6 of 10 gives
            // 60.0.
            float tmpPct = (hsCatches*1f/hsAttempts*1f)*100;
            tmpHighScoreString += "Best Performance:\nQBR:\t" + hsQBR.ToString("f1") + "\n" +
                "Total Yards:\t" + hsTotalYards.ToString("f0") + "\n" +
                hsCatches + " of " + hsAttempts + " COMPs\t" + tmpPct.ToString("f1") + "%\n" + hsTDs + " TDs\n" + hsInts + " INTs\n";
        }
        else
        {
            tmpHighScoreString += "No best performance available";
        }

        HighScoreText.text = tmpHighScoreString;
    }

    public virtual IEnumerator WaitForWhistle()
    {
        ScoreText.text = "Down, set....";
        yield return new WaitForSeconds(1);

        // Waiting on Reset makes the ball settle, one frame later, before the clock and whistle
        // start.
        yield return StartCoroutine(Reset());

        // Not awaited, so the countdown runs alongside the plays.
        StartCoroutine(UpdateScoreText());

        vrAudio.clip = WhistleSound;
        vrAudio.Play();

        foreach (VR_OL oline in OL) oline.StartRoutes();
        foreach (VR_WR wr in WR) wr.StartRoutes();
        foreach (VR_DB db in DB) db.StartRoutes();

        // WaitToReset re-spots plays only once this is true.
        running = true;
    }

    public virtual void ScoreCatch()
    {
        // Distance from the ball to the player, scaled to yards; for example, 40 units gives 14.8
        // yards.
        float dist = Vector3.Distance(vrBall.position, player.position);
        yards = dist * 0.37f;
        totalyards += yards;
        catches += 1;

        // Beyond 55 units (about 20.4 yards) the catch also counts as a touchdown and plays the
        // crowd sound.
        if (dist > 55)
        {
            vrAudio.clip = CrowdSound;
            vrAudio.Play();
            tds++;
        }
    }

    public virtual void ScoreInterception()
    {
        // No attempt is added here; attempts are counted in WaitToReset.
        interceptions++;
    }

    public virtual IEnumerator Reset()
    {
        ((Collider)((Component)vrBall).GetComponent(typeof(Collider))).enabled = false;
        // The collider stays off for the frame in which VR_QBBall.Reset starts, and afterwards the
        // rigidbody is made non-kinematic with zero linear and angular velocity so the ball begins
        // at rest.
        StartCoroutine(((VR_QBBall)((Component)vrBall).GetComponent(typeof(VR_QBBall))).Reset());

        yield return null;

        ((Collider)((Component)vrBall).GetComponent(typeof(Collider))).enabled = true;
        Rigidbody vrR = (Rigidbody)((Component)vrBall).GetComponent(typeof(Rigidbody));
        vrR.isKinematic = false;
        vrR.velocity = Vector3.zero;
        vrR.angularVelocity = Vector3.zero;
    }

    public virtual IEnumerator WaitToReset(float duration)
    {
        yield return new WaitForSeconds(duration);

        // After time runs out, or before the first whistle, the delayed reset does nothing and no
        // attempt is counted.
        if (secs > 0 && running == true)
        {
            StartCoroutine(Reset());
            foreach (VR_OL oline in OL) oline.Reset();
            foreach (VR_WR wr in WR) StartCoroutine(wr.Reset());
            foreach (VR_DB db in DB) StartCoroutine(db.Reset());
            // Each play that reaches this reset counts as an attempt, whether or not it was
            // caught.
            attempts += 1;
        }
    }

    public virtual string ConvertToTimeFormat(int secs)
    {
        // For example, 125 gives 2 minutes and 5 seconds, shown as "02:05".
        int minutes = Mathf.FloorToInt(secs / 60f);
        int seconds = Mathf.FloorToInt(secs - minutes * 60);

        return minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    public virtual float ConvertToQBR(int yards, int comp, int attempts, int interceptions, int tds)
    {
        // Follows the NFL passer rating: four parts clamped to 0 to 2.375, summed, divided by 6
        // and scaled by 100, so the range is 0 to 158.3. For example, 6 of 10 for 80 yards with 1
        // TD and 0 INTs gives 1.5 + 1.25 + 2 + 2.375 = 7.125, which yields 118.75.
        float compPct = Mathf.Clamp((comp * 1f / attempts * 1f - .3f) * 5f, 0, 2.375f);
        float ydsPct = Mathf.Clamp((yards * 1f / attempts * 1f - 3) * .25f, 0, 2.375f);
        float tdPct = Mathf.Clamp((tds * 1f / attempts * 1f) * 20f, 0, 2.375f);
        float intPct = Mathf.Clamp((2.375f - (interceptions*1f/attempts*1f*25)), 0, 2.375f);

        return (((compPct + ydsPct + tdPct + intPct) / 6) * 100);
    }

    public virtual bool IsPlaying()
    {
        return secs > 0;
    }

    public virtual IEnumerator UpdateScoreText()
    {
        string s = null;
        int tmpAttempt = 0;

        // Runs 121 ticks, from 120 down to 0, leaving secs at -1; IsPlaying turns false once secs
        // reaches 0.
        while (secs > -1)
        {
            // Zero attempts is shown as 1 so the QBR and percentage don't divide by zero.
            if(attempts == 0)
                tmpAttempt = 1;
            else
                tmpAttempt = (int) attempts;

            s = ConvertToTimeFormat(secs) + "\n";
            s += 
                "QBR: " + ConvertToQBR((int)totalyards, (int)catches, tmpAttempt, interceptions, tds).ToString("f1") + "\n" +
                "Total Yards:\t" + totalyards.ToString("f0") + "\n" + catches + " of " + tmpAttempt + " COMPs\t" + (catches/tmpAttempt*100).ToString("f1") + "%\n" + tds + " TDs\n" + interceptions + " INTs\n" +
                "Yards Last Catch:\t" + yards.ToString("f0");
            s += "\n<color=yellow>Instructions</color>: Throw to blue.\nAvoid the red and pink. Hold [<color=orange>E</color>] to exit.";

            ScoreText.text = s;

            secs -= 1;

            yield return new WaitForSeconds(1);
        }

        vrAudio.clip = WhistleSound;
        vrAudio.Play();

        // The final board shows 00:00 and adds the Tab prompt to play again.
        s = ConvertToTimeFormat(0) + "\n";
        s += "QBR: " + ConvertToQBR((int)totalyards, (int)catches, tmpAttempt, interceptions, tds).ToString("f1") + "\n" +
            "Total Yards:\t" + totalyards.ToString("f0") + "\n" + catches + " of " + tmpAttempt + " COMPs\t" + (catches/tmpAttempt*100).ToString("f1") + "%\n" + tds + " TDs\n" + interceptions + " INTs\n" +
            "Yards Last Catch:\t" + yards.ToString("f0");
        s += "\n<color=yellow>Instructions</color>: Throw to blue.\nAvoid the red and pink. Press [<color=orange>Tab</color>] to play again. Hold [<color=orange>E</color>] to exit.";
        
        ScoreText.text = s;

        foreach (VR_OL oline in OL) oline.StopRoutes();
        foreach (VR_WR wr in WR) wr.StopRoutes();
        foreach (VR_DB db in DB) db.StopRoutes();

        // Uses the real attempt count; the attempts > 0 check keeps an empty session from being
        // saved.
        float tmpPerf = ConvertToQBR((int) totalyards, (int) catches, (int) attempts, interceptions, tds);
        if (attempts > 0 && tmpPerf > hsQBR)
        {
            gameDataManager.SetPlayerData("vr1_hs_qbr", tmpPerf);
            gameDataManager.SetPlayerData("vr1_hs_tds", tds);
            gameDataManager.SetPlayerData("vr1_hs_yards", (int)totalyards);
            gameDataManager.SetPlayerData("vr1_hs_attempts", (int)attempts);
            gameDataManager.SetPlayerData("vr1_hs_catches", (int)catches);
            gameDataManager.SetPlayerData("vr1_hs_interceptions", interceptions);

            hsQBR = tmpPerf;
            hsTotalYards = (int)totalyards;
            hsTDs = tds;
            hsAttempts = (int)attempts;
            hsCatches = (int)catches;
            hsInts = interceptions;
            UpdateHighScoreText();
        }

        // Restart is only watched for after the clock has finished.
        StartCoroutine(WatchForRestart());
    }

    public virtual IEnumerator WatchForRestart()
    {
        while (true)
        {
            // Polled once per frame; the first press restarts the game and ends this coroutine.
            if (replayer.GetButtonDown(0))
            {
                RestartGame();
                break;
            }
            yield return null;
        }
    }

    public virtual void RestartGame()
    {
        // The session counters and clock go back to their starting values before WaitForWhistle
        // resets the ball and restarts the routes.
        totalyards = 0;
        tds = 0;
        attempts = 0;
        catches = 0;
        interceptions = 0;
        secs = 120;

        StartCoroutine(WaitForWhistle());
    }

    public virtual void Main()
    {
    }
}
