/*
 * Plays the example's scene frame by frame and checks what a player would see: the Describe line,
 * prefs, bike position and printed ad lines. xUnit makes a new instance per test, so each test
 * starts from a fresh Build with empty in-memory prefs. Engine, input, time, prefs and console are
 * static, so parallel runs are off. Play taps past the main menu, loads a level and waits, 5.5 s
 * by default. Hold presses a key for a while, releases it and plays one more frame so the release
 * registers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the example's scene, played frame by frame as a player would
public class GameTests {

    MenuManager m = Scene.Build(MenuManager.GameType.Moto);
    StringWriter output = new StringWriter();
    string Screen => Scene.Describe();
    Transform Bike => Motorcycle_Controller.Instance.transform;

    public GameTests() {
        Console.SetOut(output);
    }

    void Play(int level, float seconds = 5.5f) {
        Scene.Wait(0.1f);
        Input.Tap();
        Scene.Wait(0.2f);
        m.LoadLevel(level);
        Scene.Wait(seconds);
    }

    void Hold(KeyCode key, float seconds) {
        Input.Press(key);
        Scene.Wait(seconds);
        Input.Release(key);
        Scene.Wait(0.02f);
    }

    [Theory]
    [InlineData(MenuManager.GameType.Moto)]
    [InlineData(MenuManager.GameType.ATV)]
    public void StartsOnTheMainMenuOfItsGame(MenuManager.GameType type) {
        m = Scene.Build(type);
        Scene.Wait(0.1f);
        Assert.StartsWith("[MainMenu] | " + type + " Trials | Tap To Start", Screen);
        Assert.Equal(type.ToString(), m._MotorCyclePrefab.name);
        Assert.Equal(1, PlayerPrefs.GetInt("levelMax"));
    }

    [Fact]
    public void LevelSelectLocksLevelsAboveTheMaxAndShowsBestTimes() {
        PlayerPrefs.SetInt("levelMax", 2);
        PlayerPrefs.SetFloat("best1", 12.34f);
        Scene.Wait(0.1f);
        Input.Tap();
        Scene.Wait(0.2f);
        // A best1 of 12.34 s shows as 00:12:34 on level 1; level 2 has no best time, and level 3
        // is above levelMax 2, so it is locked.
        Assert.Equal("[LevelSelect] | <1 00:12:34> | <2> | <3 locked>", Screen);
        Scene.Click("3");
        Scene.Wait(0.1f);
        Assert.StartsWith("[LevelSelect]", Screen);
        Scene.Click("2");
        Scene.Wait(0.1f);
        Assert.Equal(2, m._LevelNumber);
    }

    [Fact]
    public void LoadingALevelCountsDownThenFreesTheBikeAtTheStart() {
        Play(1, 0f);
        List<string> labels = new() { "" };
        // 300 frames make 6 s; only changes of the loading label are kept, giving its sequence.
        for (int i = 0; i < 300; i++) {
            Engine.Frame();
            if (labels[^1] != m._LoadingLabel.text) {
                labels.Add(m._LoadingLabel.text);
            }
        }
        Assert.Equal(new[] { "", "LOADING", "3", "2", "1", "GO" }, labels);
        Assert.Matches(@"^\[GameScreen1\] \| Level 1 \| \[GameScreen2\] \| 00:00:\d\d \| Distance To Finish: 30m$", Screen);
        Assert.Equal(0f, Bike.position.x);
        Assert.False(Bike.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void KeysDriveTheBikeAndTheClockRuns() {
        Play(1);
        Hold(KeyCode.W, 1f);
        // Force 10 adds 0.2 to x velocity a frame, so after about 50 frames v = 10 and x = 0.004 ×
        // (1 + … + 50) = 5.1, shown as 25m to the finish.
        Assert.InRange(Bike.position.x, 5f, 6f);
        Assert.Contains("Distance To Finish: 25m", Screen);
        Hold(KeyCode.S, 1f);
        // Braking at 20 per second stops the bike from 10 in about 0.5 s, so a 1 s hold leaves x
        // velocity at exactly 0.
        Assert.Equal(0f, Bike.GetComponent<Rigidbody>().velocity.x);
        Assert.InRange(m._LevelTimer, 2f, 3f);
    }

    [Fact]
    public void EscapePausesAndResumes() {
        Play(1);
        Hold(KeyCode.Escape, 0.02f);
        Assert.Equal("[PausedScreen] | PAUSED: Escape To Resume", Screen);
        float time = m._LevelTimer;
        Scene.Wait(1f);
        Assert.Equal(time, m._LevelTimer);
        Hold(KeyCode.Escape, 0.02f);
        Assert.StartsWith("[GameScreen1]", Screen);
        Assert.True(m._LevelTimer > time);
    }

    [Theory]
    [InlineData(false, "[CrashedScreen] | Restarting from last checkpoint in ")]
    [InlineData(true, "[CrashedScreen] | [CrashedSubScreen] | [SkipLevel]")]
    public void LeaningTooFarCrashesThenRestartsOrOffersToSkip(bool adReady, string screen) {
        Advertisement.ready = adReady;
        Play(1);
        // Leaning right at 60° per second passes the 75° crash angle after about 1.25 s of the 1.5
        // s hold.
        Hold(KeyCode.D, 1.5f);
        Scene.Wait(2.5f);
        Assert.StartsWith(screen, Screen);
        Assert.Equal(0f, m._CameraShake.transform.position.x);
        Scene.Wait(3f);
        Assert.StartsWith(adReady ? screen : "[LoadScreen]", Screen);
    }

    [Fact]
    public void RestartPutsTheBikeAtThePassedCheckpointWithItsTimeAndRestartCourseAtTheStart() {
        Play(1);
        // Accelerating for 1.8 s reaches x ≈ 16.4 and enters the level 1 checkpoint trigger at x =
        // 14 after about 1.7 s, which stores the saved time.
        Hold(KeyCode.W, 1.8f);
        Hold(KeyCode.S, 1f);
        float time = PlayerPrefs.GetFloat("CheckPointTime1");
        Assert.InRange(time, 1.5f, 2.5f);
        Hold(KeyCode.R, 0.02f);
        Scene.Wait(5.5f);
        // R restarts at the checkpoint: the bike is placed at its x = 15, and the clock resumes
        // from the saved time.
        Assert.Equal(15f, Bike.position.x);
        Assert.InRange(m._LevelTimer, time, time + 0.5f);
        m.RestartButtonStart();
        Scene.Wait(1.5f);
        m.RestartButtonEnd();
        Scene.Wait(5f);
        // One Player remains active: earlier bikes are gone, and the prefab, under its inactive
        // holder, is not counted.
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        Assert.Equal(0f, Bike.position.x);
        Assert.InRange(m._LevelTimer, 0f, 0.5f);
    }

    [Fact]
    public void FinishingShowsTheTimeKeepsTheLowerBestAndUnlocksTheNextLevel() {
        Play(1);
        // The bike is capped at 15 after 75 frames, at x = 11.4; it then moves 0.3 a frame and
        // enters the finish at x = 29 after about 2.7 s.
        Hold(KeyCode.W, 4f);
        Assert.StartsWith("[WinScreen] | YOUR TIME: 00:0", Screen);
        Assert.Equal(m._LevelTimer, PlayerPrefs.GetFloat("best1"));
        Assert.Equal(2, PlayerPrefs.GetInt("levelMax"));
        // A best of 1 s beats any run and stays; a best of 100 s loses to the run and is replaced.
        foreach (float best in new[] { 1f, 100f }) {
            PlayerPrefs.SetFloat("best1", best);
            m.PlayAgain();
            Scene.Wait(5.5f);
            Assert.StartsWith("[GameScreen1] | Level 1 |", Screen);
            Hold(KeyCode.W, 4f);
            Assert.Equal(Math.Min(best, m._LevelTimer), PlayerPrefs.GetFloat("best1"));
        }
    }

    [Fact]
    public void NextLevelLoadsTheNextLevelAndAfterTheLastComesLevelSelect() {
        Play(1);
        m.LoadNextLevelButtonPress();
        Scene.Wait(5.5f);
        Assert.StartsWith("[GameScreen1] | Level 2 |", Screen);
        m.LoadLevel(3);
        Scene.Wait(5.5f);
        m.LoadNextLevelButtonPress();
        Scene.Wait(0.2f);
        Assert.Equal("[LevelSelect] | <1> | <2> | <3>", Screen);
    }

    [Fact]
    public void SkipLevelShowsTheAdThenLoadsTheNextLevel() {
        Play(1);
        m.SkipLevel();
        Scene.Wait(5.5f);
        Assert.Contains("ad: Unity Ads video", output.ToString());
        Assert.StartsWith("[GameScreen1] | Level 2 |", Screen);
        Assert.Equal(2, PlayerPrefs.GetInt("levelMax"));
    }

    [Fact]
    public void MainMenuFromThePauseScreenLeavesTheLevel() {
        Play(1);
        Hold(KeyCode.Escape, 0.02f);
        m.LoadMainMenu();
        Scene.Wait(0.1f);
        Assert.StartsWith("[MainMenu]", Screen);
        // Null, because the bike is gone and the prefab Player, under the inactive holder, is not
        // searched.
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SoundButtonTurnsSoundOffAndOn() {
        Scene.Wait(0.1f);
        m.SoundButton();
        Assert.Equal(0f, AudioListener.volume);
        Assert.EndsWith("Sound: Off", Screen);
        m.SoundButton();
        Assert.Equal(1f, AudioListener.volume);
        Assert.EndsWith("Sound: On", Screen);
    }

    [Fact]
    public void ACrashedAttemptIsReplayedOnTheNextTryOfThatLevelOnly() {
        Play(1);
        Hold(KeyCode.W, 1f);
        Hold(KeyCode.D, 1.5f);
        Scene.Wait(2.5f);
        m.Restart();
        Scene.Wait(5.5f);
        // The ghost replays the first attempt's recorded body positions, one per frame, so in 1 s
        // it covers what the bike covered in 50 frames.
        Transform ghost = GameObject.Find("MotoGhost(Clone)").transform;
        float x = ghost.position.x;
        Scene.Wait(1f);
        Assert.InRange(ghost.position.x - x, 5f, 10f);
        m.LoadLevel(2);
        Scene.Wait(5.5f);
        Assert.Null(GameObject.Find("MotoGhost(Clone)"));
    }

    [Fact]
    public void AudienceNetworkShowsOnLevelSelectAndAdMobStandsInWithoutAPlacementId() {
        Scene.Wait(0.1f);
        m.LoadLevelSelect();
        // With a placement id the Audience Network interstitial loads and shows; an empty id makes
        // its LoadAd fail, and the AdMob interstitial shows instead.
        Assert.Contains("ad: Audience Network interstitial MotoTrials_Interstitial", output.ToString());
        m = Scene.Build(MenuManager.GameType.Moto);
        m._FacebookIdAndroid = "";
        output.GetStringBuilder().Clear();
        Play(1);
        m.LoadNextLevelButtonPress();
        Assert.Contains("ad: AdMob interstitial", output.ToString());
        Assert.DoesNotContain("Audience Network", output.ToString());
    }
}
