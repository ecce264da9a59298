/*
 * Awake publishes the instance, and Start asks Social.localUser to authenticate, logging only the
 * result. ReportScore does nothing until authentication has succeeded, so scores reported before
 * then are dropped, not queued.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Signs in at start and reports scores to the leaderboards of GPGSIds through Unity's Social API.
/// </summary>
public class MyGooglePlayServiceManager : MonoBehaviour
{
    public static MyGooglePlayServiceManager Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Social.localUser.Authenticate(success =>
        {
            Debug.Log("Authenticate : " + success);
        });
    }

    string GetBoardId(ELeaderBoard board)
    {
        if (board == ELeaderBoard.Events)
            return GPGSIds.leaderboard_events;
        else if (board == ELeaderBoard.Kill)
            return GPGSIds.leaderboard_kill;
        else if (board == ELeaderBoard.Stage)
            return GPGSIds.leaderboard_stage;
        // Any board other than Events, Kill and Stage falls through to the puzzle leaderboard.
        return GPGSIds.leaderboard_puzzle;
    }

    public void ReportScore(ELeaderBoard board, long score)
    {
        if (!Social.localUser.authenticated)
            return;

        // The success flag only goes to the log, and a failed report is not retried.
        Social.ReportScore(score, GetBoardId(board), success =>
        {
            Debug.Log("ReportScore " + board + " : " + success);
        });
    }

    public void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }
}
