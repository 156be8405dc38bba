/*
 * Login screen: StartGame sets the animator's start flag, and one second later Invoke calls
 * OnGameStarted. That call sets started, which GameManager polls, hides the window and plays two
 * sounds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginWindow : MonoBehaviour {
	public Animator animator;
	public bool started;

	public void StartGame () 
	{
		animator.SetBool("start", true);
		Invoke("OnGameStarted", 1f);
	}

	/// <summary>
	/// 游戏开始
	/// </summary>
	public void OnGameStarted()
	{
		started = true;
		gameObject.SetActive(false);
		SoundController.PlaySound("ClickDanmu");
		SoundController.PlaySound("LoginWind");
	}

	/// <summary>
	/// 游戏关闭
	/// </summary>
	public void QuitGame()
	{
		Application.Quit();
	}
}
