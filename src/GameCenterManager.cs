/*
 * Wraps the Google Play Games platform behind Unity's Social API. Init activates the platform and
 * authenticates the local user. The score, achievement and UI methods act only if that login
 * succeeded. The two static flags are the shared state, so Init must finish before the other calls
 * do anything. A failed login leaves every later call a silent no-op, since nothing here retries
 * it.
 */
using UnityEngine;
using System.Collections;

public class GameCenterManager
{
    /// <summary>
    /// Starts true so a caller waiting on it does not block before Init runs; Init clears it and
    /// the authentication callback sets it again.
    /// </summary>
    private static bool initDone = true;
    private static bool loginSuccessful = false;

    public static IEnumerator Init()
    {
        Debug.Log("GameCenterManager: Init Android");

        initDone = false;

        // GooglePlayGames 
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
        GooglePlayGames.OurUtils.Logger.WarningLogEnabled = false;
        GooglePlayGames.PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) => {
            if (success)
            {
                loginSuccessful = true;
                Debug.Log("GameCenterManager: Login Successful");
            }
            else
            {
                Debug.Log("GameCenterManager: Failed to authenticate");
            }
            initDone = true;
        });

        // Waits until the callback has fired, whether login succeeded or failed, then pauses two
        // more seconds before the coroutine ends.
        yield return new WaitWhile(() => !initDone);

        yield return new WaitForSeconds(2f);

    }


    public static void SaveScore(string board, int score)
    {

        // Without a successful login the score is dropped without any log.
        if (loginSuccessful)
        {
            Debug.Log("saving board score " + board);

            Social.ReportScore(score, board, (bool success) => {
                if (!success)
                {
                    Debug.Log("GameCenterManager: submit score error");
                }
                else
                {
                    Debug.Log("GameCenterManager: submit score progress ok");
                }
            });
        }


    }


    public static void SaveAchievement(string achievement)
    {
        Debug.Log("GameCenterManager: submit achievement " + achievement);

        if (loginSuccessful)
        {
            // Progress 100 marks the achievement fully completed; the log above runs even when
            // this call is skipped.
            Social.ReportProgress(achievement,
                            100.0f, (bool success) => {
                                if (!success)
                                {
                                    Debug.Log("GameCenterManager: submit achievement " + achievement + " error");
                                }
                                else
                                {
                                    Debug.Log("GameCenterManager: submit achievement " + achievement + " ok");
                                }
                            });
        }
    }

    public static void Reset()
    {
    }

    public static void Show()
    {
        Debug.Log("GameCenterManager: show Achievements");
        if (loginSuccessful)
        {
            Social.ShowLeaderboardUI();
        }

    }

    public static void ShowLeaderboard()
    {
        if (loginSuccessful)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public static void ShowAchievements()
    {
        if (loginSuccessful)
        {
            Social.ShowAchievementsUI();
        }
    }
    
}
