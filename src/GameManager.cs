/*
 * Drives the game's flow as a state machine polled every frame: login, then a cutscene window,
 * then timed play, then success and bonus. SetPlayerDead switches to the failed state from
 * whatever state is current. Play time is measured from m_StartTime, which EnterGame sets when the
 * player clicks or presses a key on the cutscene, and EnterGameTask starts the scene scrolling a
 * second later. The class coordinates with SceneManager through its fields: isPlaying gates
 * scrolling and stopGenerateItem halts scenery spawning, while forceStop and bonusController come
 * back from it to end the run.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        STATE_LOGIN,
        STATE_CG,
        STATE_GAME,
        STATE_SUCCESS,
        STATE_BONUS,
        STATE_FAILED,
    }

    /// <summary>
    /// Starts as STATE_LOGIN, the enum's first value and so the field's default.
    /// </summary>
    private GameState m_GameState;

    public PlayerController playerController;
    public SceneManager sceneMgr;
    public LoginWindow loginWindow;
    public CGWindow cgWindow;
    public BonusWindow bonusWindow;
    public Danmu danmu;
    public Player player;
    public NameWindow nameWindow;
    public DeadWindow deadWindow;

    private float m_StartTime;
    public float playDuration = 60;
    public float pureDuration = 5;
    public float oldManDuration = 15;
    /// <summary>
    /// These three flags make each one-shot action in Update fire only once.
    /// </summary>
    private bool stopped;
    private bool enterPureArea;
    private bool nameAni;


    public void EnterGame()
    {
        cgWindow.Close();
        // Set before EnterGameTask's one-second wait, so playDuration includes that second; with
        // 60, scrolling lasts about 59 seconds.
        m_StartTime = Time.time;
        StartCoroutine(EnterGameTask());
    }

    /// <summary>
    /// 玩家死亡
    /// </summary>
    public void SetPlayerDead()
    {
        m_GameState = GameState.STATE_FAILED;
        SoundController.StopAllSound();
        danmu.DanMuToggle(false);
        sceneMgr.isPlaying = false;

        deadWindow.gameObject.SetActive(true);
        deadWindow.PlayAni();
    }

    public void Update()
    {
        if (m_GameState == GameState.STATE_LOGIN)
        {
            if (loginWindow.started)
            {
                m_GameState = GameState.STATE_CG;
                cgWindow.Show();
            }
        }
        else if (m_GameState == GameState.STATE_CG)
        {
            if (Input.GetMouseButtonDown(0) || Input.anyKeyDown)
            {
                m_GameState = GameState.STATE_GAME;
                EnterGame();
            }
        }
        else if (m_GameState == GameState.STATE_GAME)
        {
            if (!stopped)
            {
                // Play stops when SceneManager forced a stop or time ran out, but a timeout counts
                // only once the reward object exists.
                if (sceneMgr.forceStop || (Time.time - m_StartTime > playDuration && sceneMgr.bonusController != null))
                {
                    stopped = true;
                    player.MoveForward();
                }
            }

            if (!enterPureArea)
            {
                // With playDuration 60 and pureDuration 5, danmu turns off and scenery spawning
                // stops 55 seconds after EnterGame.
                if (Time.time - m_StartTime > playDuration - pureDuration)
                {
                    enterPureArea = true;
                    danmu.DanMuToggle(false);
                    sceneMgr.stopGenerateItem = true;
                }
            }

            if (Time.time - m_StartTime > playDuration)
            {
                // Until the reward has been spawned, the state stays STATE_GAME and this check
                // repeats every frame.
                if (sceneMgr.bonusController != null)
                {
                    sceneMgr.isPlaying = false;
                    m_GameState = GameState.STATE_SUCCESS;
                    sceneMgr.bonusController.PlayCG();
                } 
            }
        }
        else if (m_GameState == GameState.STATE_SUCCESS)
        {
            if (!nameAni)
            {
                // With the default durations, the name animation plays 75 seconds after EnterGame.
                if (Time.time - m_StartTime > playDuration + oldManDuration)
                {
                    nameAni = true;
                    nameWindow.PlayAni();
                }
            }

            if (sceneMgr.bonusController != null)
            {
                // STATE_BONUS and STATE_FAILED have no branch in Update, so once either is reached
                // this method does nothing more.
                if (sceneMgr.bonusController.end)
                {
                    bonusWindow.Show();
                    m_GameState = GameState.STATE_BONUS;
                }
            }
        }
    }

    private IEnumerator EnterGameTask()
    {
        // Gives the cutscene window a second before scrolling, danmu and the music begin.
        yield return new WaitForSeconds(1f);
        sceneMgr.isPlaying = true;
        cgWindow.gameObject.SetActive(false);
        danmu.DanMuToggle(true);
        SoundController.StopAllSound();
        SoundController.PlaySound("Bgm");
    }
}
