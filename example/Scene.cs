/*
 * Builds the GameObject tree that MenuManager reads through its underscore-prefixed fields, then
 * reads console lines. Each line is a command that feeds Input, clicks a level button or calls a
 * MenuManager method by reflection; after it, Wait plays engine frames and Describe prints the
 * visible UI as one line. Build must come before PlayerPrefs.Open, because its engine reset
 * reopens the prefs in memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// does Unity's part: builds the scene that MenuManager expects and plays frames from typed commands
public static class Scene {

    static GameObject _Canvas;

    public static void Main(string[] args) {
        MenuManager.GameType type = args.Length > 0 && args[0] == "ATV" ? MenuManager.GameType.ATV : MenuManager.GameType.Moto;
        Build(type);
        PlayerPrefs.Open(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "." + type + "Trials.prefs"));
        // The first pass runs on an empty line, so the start screen prints after 0.2 s before any
        // input is read; the loop ends when ReadLine returns null.
        for (string line = ""; line != null; line = Console.ReadLine()) {
            // The appended space makes w hold at least two entries, so "tap" gives w[1] == "" and
            // "call LoadLevel 2" gives a w[2] of "2".
            string[] w = (line + " ").Split(' ');
            float seconds = 0.2f;
            try {
                switch (w[0]) {
                    case "": break;
                    case "tap": Input.Tap(); break;
                    case "press": Input.Press(Enum.Parse<KeyCode>(w[1], true)); break;
                    case "release": Input.Release(Enum.Parse<KeyCode>(w[1], true)); break;
                    case "click": Click(w[1]); break;
                    case "wait": seconds = float.Parse(w[1], CultureInfo.InvariantCulture); break;
                    case "call":
                        // A third word picks the one-int overload: "call LoadLevel 2" invokes
                        // LoadLevel(2) and "call SoundButton" the parameterless method; with no
                        // such public method GetMethod returns null and Invoke throws.
                        bool number = w[2] != "";
                        typeof(MenuManager).GetMethod(w[1], number ? new[] { typeof(int) } : Type.EmptyTypes)
                            .Invoke(MenuManager.Instance, number ? new object[] { int.Parse(w[2]) } : null);
                        break;
                    default: throw new ArgumentException("commands: tap, press KEY, release KEY, click TEXT, call METHOD [N], wait SECONDS");
                }
            }
            catch (Exception e) {
                // Reflection wraps a method's own exception in TargetInvocationException, so the
                // innermost cause is printed; continue skips the wait and the description, so a
                // bad command costs no game time.
                Console.WriteLine(e.GetBaseException().Message);
                continue;
            }
            Wait(seconds);
            Console.WriteLine(Describe());
        }
    }

    public static void Wait(float seconds) {
        // Plays round(seconds / 0.02) frames: 0.1 s gives 5, 1 s gives 50, and zero or less gives
        // none.
        for (int i = 0; i < Math.Round(seconds / Engine.FrameTime); i++) {
            Engine.Frame();
        }
    }

    // a click on the level button that reads that text
    public static void Click(string text) {
        // Searches only the direct children of the container, which Build sets to the LevelSelect
        // screen; each unlocked, visible match is clicked, and no match does nothing.
        foreach (Transform t in MenuManager.Instance._LevelButtonsContainer.transform) {
            Button button = t.GetComponent<Button>();
            if (t.GetComponent<LevelButtonScript>()._LevelLabel.text == text && button.interactable && t.gameObject.activeInHierarchy) {
                button.onClick.Invoke();
            }
        }
    }

    // the active screens, the visible labels, the level buttons and the ghost
    public static string Describe() {
        var parts = new List<string>();
        Walk(_Canvas, parts);
        GameObject ghost = GameObject.Find(MenuManager.Instance._GameType + "Ghost(Clone)"), finish = GameObject.FindGameObjectWithTag("Finish");
        if (ghost && finish) {
            // Distance is along x only, rounded: a finish at 30 and a ghost at 12.4 give "ghost:
            // 18m to finish".
            parts.Add("ghost: " + Mathf.RoundToInt(finish.transform.position.x - ghost.transform.position.x) + "m to finish");
        }
        return parts.Count > 0 ? string.Join(" | ", parts) : "(no screen)";
    }

    static void Walk(GameObject g, List<string> parts) {
        foreach (Transform child in g.transform) {
            Text text = child.GetComponent<Text>();
            Button button = child.GetComponent<Button>();
            var inner = new List<string>();
            // && binds tighter than ||: a child is skipped when it is inactive itself, which also
            // hides its whole subtree, or when it is a label with empty text.
            if (!child.gameObject.activeSelf || text && text.text == "") {
                continue;
            }
            // Walking first lets a button's labels land inside its brackets, as in "<1 00:12:34>"
            // or "<3 locked>".
            Walk(child.gameObject, inner);
            if (text) {
                parts.Add(text.text.Replace("\n", " "));
            }
            else if (button) {
                parts.Add("<" + string.Join(" ", inner) + (button.interactable ? "" : " locked") + ">");
            }
            else {
                parts.Add("[" + child.gameObject.name + "]");
                parts.AddRange(inner);
            }
        }
    }

    public static MenuManager Build(MenuManager.GameType type) {
        Engine.Reset();
        _Canvas = new GameObject("Canvas");
        // Both holders are inactive, so the prefabs and levels under them get no Awake or Update
        // and escape Find and tag searches until cloned.
        GameObject prefabs = Child(null, "Prefabs", false), resources = Child(null, "Resources", false);
        MenuManager m = new GameObject("MenuManager").AddComponent<MenuManager>();
        m.gameObject.AddComponent<PlayButton>();
        m._GameType = type;
        m._FacebookIdAndroid = type + "Trials_Interstitial";
        // screen or label, where it goes, its text
        string[] parts = { "MainMenu Canvas", "LevelSelect Canvas", "LoadScreen Canvas", "PausedScreen Canvas", "WinScreen Canvas",
            "CrashedScreen Canvas", "GameScreen1 Canvas", "GameScreen2 Canvas", "CrashedSubScreen CrashedScreen", "SkipLevel CrashedScreen",
            "LoadingImage LoadScreen", "TitleText MainMenu", "TapToStartLabel MainMenu Tap To Start",
            "SoundLabel MainMenu Sound: On", "LevelLabel GameScreen1", "TimeLabel GameScreen2", "DistanceLabel GameScreen2", "WinLabel WinScreen",
            "CrashedLabel CrashedScreen", "PauseInfoLabel PausedScreen PAUSED: Escape To Resume", "LoadingLabel LoadScreen" };
        foreach (string s in parts) {
            // At most three pieces keep a spaced text whole: "TapToStartLabel MainMenu Tap To
            // Start" gives name, parent and text. A parent screen must come earlier in the list,
            // since its field is read here.
            string[] p = s.Split(' ', 3);
            bool label = p[0].EndsWith("Label") || p[0].EndsWith("Text");
            GameObject g = Child(p[1] == "Canvas" ? _Canvas : (GameObject)Field(p[1]).GetValue(m), p[0], label);
            // Labels get a Text in their field; screens store the GameObject and stay inactive. A
            // name with no "_" + name field makes Field return null, and this line throws.
            Field(p[0]).SetValue(m, label ? g.AddComponent<Text>() : g);
            if (p.Length > 2) {
                g.GetComponent<Text>().text = p[2];
            }
        }
        m._MainMenu.SetActive(true);
        m._GameScreen1.AddComponent<CanvasGroup>();
        m._LevelButtonsContainer = m._LevelSelect;
        m._Overlay = new GameObject("Overlay").AddComponent<Image>();
        m._CameraShake = new GameObject("Main Camera").AddComponent<CameraShake>();
        m._SFXSource = m.gameObject.AddComponent<AudioSource>();
        m._MusicAudioSource = m.gameObject.AddComponent<AudioSource>();
        foreach (string s in "CountDown Crashed Win Button Boost".Split(' ')) {
            Field(s + "Clip").SetValue(m, new AudioClip { name = s });
        }

        m._LevelButtonPrefab = Child(prefabs, "LevelButton", true);
        m._LevelButtonPrefab.AddComponent<Button>();
        LevelButtonScript script = m._LevelButtonPrefab.AddComponent<LevelButtonScript>();
        script._LevelLabel = Child(m._LevelButtonPrefab, "Label", true).AddComponent<Text>();
        script._TimeLabel = Child(m._LevelButtonPrefab, "Time", true).AddComponent<Text>();
        foreach (string s in new[] { "Moto", "ATV" }) {
            GameObject bike = Child(prefabs, s, true);
            bike.tag = "Player";
            bike.AddComponent<Rigidbody>();
            bike.AddComponent<Motorcycle_Controller>().body = Child(bike, "Body", true);
            Field(s + "Prefab").SetValue(m, bike);
            Field(s + "GhostPrefab").SetValue(m, Child(prefabs, s + "Ghost", true).AddComponent<InputVCR>().gameObject);
        }
        // blank placeholder levels along +x: start, checkpoint half way, finish
        for (int n = 1; n <= 3; n++) {
            GameObject level = Child(resources, "Level" + n, true);
            level.tag = "Level";
            Child(level, "Start", true);
            foreach (string s in new[] { "CheckPoint", "Finish" }) {
                GameObject g = Child(level, s, true);
                g.tag = s;
                // Level n has its checkpoint at x = 15n and its finish at 30n; the 2-wide triggers
                // catch a bike on level 1 at x = 14 and x = 29.
                g.transform.localPosition = new Vector3(s == "Finish" ? 30f * n : 15f * n, 0f, 0f);
                Collider c = g.AddComponent<Collider>();
                c.isTrigger = true;
                c.size = new Vector3(2f, 10f, 10f);
            }
        }
        return m;
    }

    static System.Reflection.FieldInfo Field(string name) => typeof(MenuManager).GetField("_" + name);

    static GameObject Child(GameObject parent, string name, bool active) {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent?.transform, false);
        g.SetActive(active);
        return g;
    }
}
