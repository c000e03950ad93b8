/*
 * Links in-game achievements to Unity's Social API. Awake starts authentication of the local user,
 * and NewAchievementCompletion reports a single completion. UpdateSocialPlatformAchievements loads
 * the platform's list and reports each in-game achievement that is completed locally but not on
 * the platform. All calls return through callbacks, so results arrive later and are only logged.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPlatformHandler : MonoBehaviour {
    private bool userLoggedIn = false;

    private void Awake(){
        UserLogIn();
    }

    /*
        Setters and Getter
    */
    public void UpdateSocialPlatformAchievements(Achievement[] inGameAchievements){
        Social.LoadAchievements(achievements => {
            if (achievements.Length > 0){
                Debug.Log("Got " + achievements.Length + " achievement instances");

                foreach(Achievement inGameAchievement in inGameAchievements){
                    foreach (IAchievement achievement in achievements){
                        if(inGameAchievement.id == achievement.id){
                            // Reports only achievements completed in game but not on the platform;
                            // break stops the search at the first matching id.
                            if(inGameAchievement.completed && inGameAchievement.completed != achievement.completed){
                                ReportAchievementCompletion(inGameAchievement);
                            }
                            break;
                        }
                    }
                }
            }
            else
                Debug.Log("No achievements returned");
        });
    }

    public void NewAchievementCompletion(Achievement inGameAchievement){
        ReportAchievementCompletion(inGameAchievement);
    }

    /*
        Class Functions
    */
    private void UserLogIn(){
        Social.localUser.Authenticate((bool success) => {
            // Stored from the callback, which can arrive after Awake has returned.
            userLoggedIn = success;
            if(success){
                Debug.Log("Authentication successful");
                string userInfo = "Username: " + Social.localUser.userName + 
                    "\nUser ID: " + Social.localUser.id + 
                    "\nIsUnderage: " + Social.localUser.underage;
                Debug.Log(userInfo);
            }
            else
                Debug.Log("Authentication failed");
        });
    }

    private void ReportAchievementCompletion(Achievement inGameAchievement){
        // A value of 100.0 is full progress, which the Social API treats as completed.
        Social.ReportProgress(inGameAchievement.id, 100.0, success => {
            Debug.Log("Achievement report succeeded: " + success);
        });
    }
}
