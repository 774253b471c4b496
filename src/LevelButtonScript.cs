/*
 * Sets a level button from saved prefs: its number, the best time from "best" + n as minutes,
 * seconds and hundredths (12.34 s gives 00:12:34), unlocked only up to "levelMax", and a click
 * that loads that level.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonScript : MonoBehaviour {

    public Text _LevelLabel, _TimeLabel;

    public void SetLevelNumber(int levelNumber) {
        _LevelLabel.text = levelNumber.ToString();
        // best time, as the time label shows it
        if (PlayerPrefs.HasKey("best" + levelNumber)) {
            System.TimeSpan t = System.TimeSpan.FromSeconds(PlayerPrefs.GetFloat("best" + levelNumber));
            _TimeLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Minutes, t.Seconds, t.Milliseconds / 10);
        }
        Button button = GetComponent<Button>();
        button.interactable = levelNumber <= PlayerPrefs.GetInt("levelMax");
        button.onClick.AddListener(() => MenuManager.Instance.LoadLevel(levelNumber));
    }
}
