using UnityEngine;

// plays a recorded ride back on its own transform, one position a frame
public class InputVCR : MonoBehaviour {

    private string[] _Frames = new string[0];
    private int _Frame;

    public void Play(string recording) {
        // Frames are separated by ';', each holding "x y z" in the culture PlayButton wrote them
        // in.
        _Frames = recording.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        _Frame = 0;
    }

    void Update() {
        // After the last frame the ghost stays where it is.
        if (_Frame < _Frames.Length) {
            string[] p = _Frames[_Frame++].Split(' ');
            transform.position = new Vector3(float.Parse(p[0]), float.Parse(p[1]), float.Parse(p[2]));
        }
    }
}
