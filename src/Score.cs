/*
 * Serializable high-score records: one Score per run, held in a Highscores list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Score
{
	public int result {get; set;}
	public int depth { get; set;}
	public int score {get; set;}
	public int combinedScore { get; set; }
	public string deathtype { get; set; }
	public string playername {get;set;}
	/// <summary>
	/// Maps r to result, d to depth, s to score, c to combinedScore and dt to deathtype; playername
	/// is not set here.
	/// </summary>
	public Score(int r, int d, int s, int c, string dt)
	{
		score = s;
		depth = d;
		result = r;
		combinedScore = c;
		deathtype = dt;
	}
}

[System.Serializable]
public class Highscores
{
	public List<Score> scores {get;set;}
}
