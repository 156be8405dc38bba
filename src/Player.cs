/*
 * Tracks the player's health and life stage. Hurt lowers HP by one, updates the slider and calls
 * GameManager.SetPlayerDead once when HP reaches zero. Update advances a play clock only while the
 * scene is playing. Each time that clock passes the next entry in stateChangeTimes, the player
 * moves to the next stage, and SetPlayerState shows the matching body and moves the attack point.
 * MoveForward and OldManStand play the end-of-run walk and stand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class Player : MonoBehaviour
{
    public const int HpMax = 10;
    /// <summary>
    /// HP starts at 10 and the slider shows HP / 10, so each hit lowers it by 0.1.
    /// </summary>
    public int HP = HpMax;
    public Slider hpSlider;

    public List<float> stateChangeTimes = new List<float>();
    public GameObject childObj;
    public GameObject manObj;
    public GameObject oldManObj;
    public Animator m_oldMan;

    public Animator m_PlayerAnimator;

    public GameObject m_zhanxin;

    public PlayerState m_playerState;

    public GameObject m_childPos;
    public GameObject m_manPos;
    public GameObject m_oldmanPos;

    public AttackPoint attackPoint;
    public PlayerController playerController;

    public GameManager gameManager;

    private bool isDead;
    private float m_PlayTime;
    private int m_NextState;

    public void Hurt()
    {
        m_PlayerAnimator.SetTrigger("hurt");

        HP -= 1;
        hpSlider.value = (float)HP / HpMax;
        if (HP <= 0)
        {
            // isDead keeps later hits from calling Dead again, while HP keeps dropping below zero.
            if (!isDead) 
            {
                isDead = true;
                Dead();
            }
            Debug.Log("你死了");
        }
    }

    public void Dead()
    {
        gameManager.SetPlayerDead();
    }

    private void Start()
    {
        StartCoroutine(SetChildPosition());
    }

    public void SetNextState()
    {
        // Any state other than child moves to oldman, so a third call leaves the player as oldman.
        if (m_playerState == PlayerState.child)
        {
            m_playerState = PlayerState.man;
            SetPlayerState(m_playerState);
        }
        else
        {
            m_playerState = PlayerState.oldman;
            SetPlayerState(m_playerState);
        }
    }

    public void SetPlayerState(PlayerState playerState)
    {
        // All three bodies are hidden first so only the chosen one stays visible.
        childObj.SetActive(false);
        manObj.SetActive(false);
        oldManObj.SetActive(false);
        if (playerState == PlayerState.child)
        {
            childObj.SetActive(true);
            attackPoint.SetAttackPoint(m_childPos.transform);
        }
        else if (playerState == PlayerState.man)
        {
            manObj.SetActive(true);
            attackPoint.SetAttackPoint(m_manPos.transform);
        }
        else if (playerState == PlayerState.oldman)
        {
            oldManObj.SetActive(true);
            attackPoint.SetAttackPoint(m_oldmanPos.transform);
        }
    }

    public void MoveForward()
    {
        playerController.AniPlay();
        // OldManStand runs two seconds later, matching PlayerController's default move time of 2.
        Invoke("OnMoveForwardEnd", 2);
    }

    public void OnMoveForwardEnd()
    {
        OldManStand();
    }

    public void Update()
    {
        // Play time counts as SceneManager's door clock does, so each form changes as its door
        // reaches the player.
        if (!gameManager.sceneMgr.isPlaying) return;
        m_PlayTime += Time.deltaTime;
        // stateChangeTimes must be ascending, and at most one change happens per frame; with [20,
        // 40] the player is a child until 20 s, a man until 40 s, then oldman.
        if (m_NextState < stateChangeTimes.Count && m_PlayTime >= stateChangeTimes[m_NextState])
        {
            m_NextState++;
            SetNextState();
        }
    }

    IEnumerator SetChildPosition()
    {
        // The child form is applied half a second after Start.
        yield return new WaitForSeconds(0.5f);
        SetPlayerState(PlayerState.child);
    }

    public void OldManStand() {
        m_oldMan.SetTrigger("Stand");
    }
}
