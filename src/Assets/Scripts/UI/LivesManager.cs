/*
 * Lives system with regeneration timed by the server. Init anchors the moment of the last lost
 * life to server time when none is stored. CalculateTime and UpdateCurrentLives then fetch the
 * current server time, grant one life per CoolDownChargeTime seconds elapsed up to MaxLives, and
 * set a countdown that TickingRoutine lowers each second; when the countdown ends, the server is
 * queried again. On pause a notification is scheduled for when all lives would be back, and on
 * resume the time is recalculated.
 */
using UnityEngine;
using IXTEVIO.Models;
using IXTEVIO.Controllers;
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using IXTEVIO.Managers;

public class LivesManager : MonoBehaviour 
{
    const int MaxLives = 5;
    
    public int CoolDownChargeTime = 10;
    public UILabel livesText;

    ContinuousServerTimer _serverTimer;
    TimeSpan _loseLifeTime;
    /// <summary>
    /// Saved progress: Lives and LoseLifeTime, in server seconds, are read and written here and
    /// persisted by UserProgress.Save; a LoseLifeTime of -1 means no cooldown anchor is stored.
    /// </summary>
    UserProgress _saved;

    bool _canTick;

    /// <summary>
    /// Seconds left until the next life; set from the server reply and lowered by TickingRoutine.
    /// </summary>
    int _durationUtilNextIncrement;

    /// <summary>
    /// Blocks overlapping Init calls and stays true until the server reply arrives while a new
    /// anchor is being fetched.
    /// </summary>
    bool _initializing;

    public bool HasUpdates
    {
        get;
        set;
    }

    public string NextUpdateString
    {
        get;
        set;
    }

    public bool IsInitialized
    {
        get;
        set;
    }

    public bool IsChecking
    {
        get;
        set;
    }

    public bool IsError
    {
        get;
        set;
    }

    public void Init ()
    {
        if (_initializing)
            return;

        _initializing = true;

        _serverTimer = ContinuousServerTimer.Instance;

        _saved = UserProgress.CurrentSaved;

        if (_saved.Lives >= MaxLives)
            livesText.text = MaxLives + " (Full)";
        else
            livesText.text = _saved.Lives.ToString();

        if (_saved.Lives < MaxLives)
        {
            // No anchor is stored, so the current server time becomes the start of the cooldown.
            if (_saved.LoseLifeTime == -1)
            {
                _serverTimer.GetCurrentServerTime(result =>
                {
                    _initializing = false;

                    if (string.IsNullOrEmpty(result.Error))
                    {
                        _saved.LoseLifeTime = result.TotalSeconds;
                        UserProgress.Save(Time.realtimeSinceStartup);      
                        IsInitialized = true;
                        CalculateTime ();
                    }                          
                    else
                    {
                        IsError = true;
                        IsInitialized = false;
                    }
                }, showLoader: true);
            }
            else
            {   
                IsInitialized = true;
                CalculateTime();
                _initializing = false;
            }

            // Restarting keeps a single ticking loop, which counts only after a server reply sets
            // _canTick.
            StopAllCoroutines();
            StartCoroutine(TickingRoutine());
        }
        else
            _initializing = false;

    }

    public void CalculateTime ()
    {
        // Ticking pauses until the server reply sets a new countdown.
        _canTick = false;
        _loseLifeTime = TimeSpan.FromSeconds(_saved.LoseLifeTime);
        UpdateCurrentLives();
    }

    public void UpdateCurrentLives()
    {
        IsChecking = true;
        IsError = false;

        _serverTimer.GetCurrentServerTime(result =>
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                TimeSpan currentServerTime = TimeSpan.FromSeconds(result.TotalSeconds);
                
                TimeSpan dif = currentServerTime - _loseLifeTime;

                int livesToIncrease = 0;
                
                var totalSeconds = (int)dif.TotalSeconds;

                // Counts whole cooldown periods. Example with 10 s: 27 s elapsed gives 2 lives and
                // a remainder of 7, so the next life is due in 10 - 7 = 3 s.
                while (totalSeconds >= CoolDownChargeTime)
                {
                    totalSeconds -= CoolDownChargeTime;
                    livesToIncrease++;
                }

                if (livesToIncrease > 0)
                {
                    // The new anchor is the end of the last complete period, now minus the
                    // remainder, so the partial period carries over.
                    IncreaseLife(livesToIncrease, currentServerTime.TotalSeconds - totalSeconds);
                }

                if ((int)_saved.Lives < MaxLives)
                {
                    _canTick = true;
                }
                else
                {
                    NextUpdateString = MaxLives + " (Full)";
                    livesText.text = NextUpdateString;
                }

                _durationUtilNextIncrement = CoolDownChargeTime - totalSeconds;

                IsError = IsChecking = false;
            }
            else
            {                
                IsError = true;
            }
        }
        , showLoader: true);
    }
    
    void IncreaseLife (int livesToIncrease, double newLoseLifeTime)
    {        
        // Capped at MaxLives, so 4 lives plus 3 gives 5.
        int newLife = Mathf.Min(MaxLives, _saved.Lives + livesToIncrease);
        _saved.Lives = newLife;

        if (_saved.Lives < MaxLives)
        {
            // Still short of MaxLives, so the cooldown restarts from the new anchor with another
            // server query.
            _saved.LoseLifeTime = newLoseLifeTime;
            CalculateTime ();
        }
        else
        {           
            _saved.LoseLifeTime = -1;
            NextUpdateString = MaxLives + " (Full)";
            livesText.text = NextUpdateString;
        }

        UserProgress.Save(Time.realtimeSinceStartup);
    }

    IEnumerator TickingRoutine ()
    {
        while (true)
        {
            HasUpdates = false;

            if (_canTick)
            {
                if (_saved.Lives < MaxLives)
                {
                    HasUpdates = true;
                    this._durationUtilNextIncrement--;
                    var ts = TimeSpan.FromSeconds(_durationUtilNextIncrement);
                    // Only minutes and seconds are shown; for example, 75 s reads "01:15".
                    string time = String.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);

                    if (_durationUtilNextIncrement <= 0)
                    {
                        _canTick = false;

                        // The countdown has run out; ticking stays off until UpdateCurrentLives
                        // runs again, which this branch calls only when connected.
                        NextUpdateString = _saved.Lives + "(+1 in " + time + ")";

                        var conManager = ConnectivityManager.Instance;

                        if (conManager.IsConnectedToInternet)
                        {
                            UpdateCurrentLives();
                        }
                        else
                        { 
                            //one time connection retry
                            conManager.RetryConnection ();                            
                        }
                    }
                    else
                    {
                        NextUpdateString = _saved.Lives + "(+1 in " + time + ")";
                    }
                }
                else
                {
                    NextUpdateString = MaxLives + " (Full)";
                }

                livesText.text = NextUpdateString;
            }

            yield return new WaitForSeconds(1);
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (!IsInitialized)
            return;
        
        // Earlier notifications are cancelled on both pause and resume, before any new one is
        // scheduled.
        DXJavaLib.StopNotification ();

        if (_saved.Lives < MaxLives)
        {
            if (paused)
            {
                int remainLives = (MaxLives - _saved.Lives) - 1;                
                // Time until all lives are back: the current countdown plus one full cooldown per
                // further missing life. Example: 2 of 5 lives, 4 s left and a cooldown of 10 give
                // 4 + 2 × 10 = 24 s, scheduled as 24000 ms.
                var remainTime = ((long)_durationUtilNextIncrement) + (remainLives * this.CoolDownChargeTime);
                DXJavaLib.ScheduleNotification(remainTime * 1000, true);
            }
            else
            {
                // On resume the countdown is rebuilt from the server time.
                CalculateTime ();
            }
        }
    }
}
