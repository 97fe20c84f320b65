/*
 * Shows the score and game-over UI. A coroutine copies GameplayManager's current score into a
 * label at every frame end. StartGameClick and GameOver shift the start button, score label and
 * game-over panel by opposite fixed offsets. GameOver also compares the score with the best kept
 * in PlayerPrefs and saves the larger.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIManager:MonoBehaviour
{
	public static UIManager instance;
	public const string HighScoreSavePath="HighScoreSavePathx1";

	public GameObject StartGameButton;
	public Text CurrentScoreTxt;
	public Text ScoreTxt,BestScoreTxt;
	public GameObject IsHighScoreObj;
	public GameObject GameOverView;


	public float moveStartGameButtonBy=70;
	public float moveGameOverViewBy=230;

	/// <summary>
	/// Stays true until the first click, so that click skips moving the panel that only GameOver
	/// offsets, keeping its moves balanced.
	/// </summary>
	bool _firstTime=true;
	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		StartCoroutine(UIUpdate());
		CurrentScoreTxt.gameObject.MoveBy(new Vector3(0, moveStartGameButtonBy, 0), 0.001f, 0);
		GameOverView.MoveBy(new Vector3(0, moveGameOverViewBy, 0), 0.001f, 0);
	}

	IEnumerator UIUpdate()
	{
		while(true){
			yield return new WaitForEndOfFrame();
			CurrentScoreTxt.text=GameplayManager.instance.CurrentScore.ToString();
		}

	}
	public  void StartGameClick()
	{
		StartGameButton.MoveBy(new Vector3(0, -moveStartGameButtonBy, 0), 0.3f, 0, EaseType.easeInCubic);
		CurrentScoreTxt.gameObject.MoveBy(new Vector3(0, -moveStartGameButtonBy, 0), 0.3f, 0, EaseType.easeOutCubic);
		if(!_firstTime)GameOverView.MoveBy(new Vector3(0, moveGameOverViewBy, 0), 0.3f, 0, EaseType.easeOutCubic);
		_firstTime=false;
	}

	public void GameOver()
	{
		ScoreTxt.text=GameplayManager.instance.CurrentScore.ToString();
		// GetInt gives 0 when nothing is saved, so a first game with any non-negative score counts
		// as best.
		int best=PlayerPrefs.GetInt(HighScoreSavePath);
		// A tie also shows the marker, e.g. best 12 and score 12.
		IsHighScoreObj.SetActive(best<=GameplayManager.instance.CurrentScore);
		best=Mathf.Max(best,GameplayManager.instance.CurrentScore);
		BestScoreTxt.text=best.ToString();

		PlayerPrefs.SetInt(HighScoreSavePath,best);
		GameOverView.MoveBy(new Vector3(0, -moveGameOverViewBy, 0), 0.3f, 0, EaseType.easeOutCubic);
		StartGameButton.MoveBy(new Vector3(0, moveStartGameButtonBy, 0), 0.3f, 0, EaseType.easeOutCubic);
		CurrentScoreTxt.gameObject.MoveBy(new Vector3(0, moveStartGameButtonBy, 0), 0.3f, 0, EaseType.easeOutCubic);
	}
}
