/*
 * Samples the current controller's Body position each frame between StartRecording and
 * StopRecording, and saves it under "recording" as "x y z" entries joined by ';', the form
 * InputVCR.Play splits. StartPlay replays the last saved ride on a clone of
 * playbackCharacterPrefab. Stopping and starting both remove any earlier ghost, and a stop without
 * a start saves nothing.
 */
using System.Collections.Generic;
using UnityEngine;

// records the player's ride and plays the last one back as a ghost
public class PlayButton : MonoBehaviour {

    public InputVCR playbackCharacterPrefab;
    private List<string> _Frames;
    private InputVCR _Ghost;

    public void StartRecording() {
        _Frames = new List<string>();
    }

    public void StopRecording() {
        if (_Frames != null) {
            PlayerPrefs.SetString("recording", string.Join(";", _Frames));
            PlayerPrefs.Save();
            _Frames = null;
        }
        RemoveGhost();
    }

    public void StartPlay() {
        RemoveGhost();
        if (PlayerPrefs.HasKey("recording")) {
            _Ghost = Instantiate(playbackCharacterPrefab);
            _Ghost.Play(PlayerPrefs.GetString("recording"));
        }
    }

    void RemoveGhost() {
        if (_Ghost) {
            Destroy(_Ghost.gameObject);
        }
    }

    void Update() {
        if (_Frames != null && Motorcycle_Controller.Instance != null) {
            Vector3 p = Motorcycle_Controller.Instance.body.transform.position;
            _Frames.Add(p.x + " " + p.y + " " + p.z);
        }
    }
}
