/*
 * Plain field holder for one theme statistics reply; no parsing or logic lives here.
 */
using UnityEngine;

public class ServerResultBestAndScoreAndRankForTheme {
	public string answerId;
	public int answerKey2;
	public int answerDifficulty;
	public string answerTheme;
	public int bestScore;
	public int playerScore;
	public int rankScore;
}
