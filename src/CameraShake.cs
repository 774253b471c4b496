/*
 * Jitters the object's local x and y by up to ±_Amount each frame until the timer runs out, then
 * restores the position held when the shake began; a call during a shake only resets the timer.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {

    public float _Amount = 0.2f;
    private float _ShakeTimer;
    private Vector3 _StartPosition;

    public void DoShake(float duration) {
        if (_ShakeTimer <= 0f) {
            _StartPosition = transform.localPosition;
        }
        _ShakeTimer = duration;
    }

    void Update() {
        if (_ShakeTimer > 0f) {
            _ShakeTimer -= Time.deltaTime;
            transform.localPosition = _StartPosition;
            if (_ShakeTimer > 0f) {
                transform.localPosition += new Vector3(Random.Range(-_Amount, _Amount), Random.Range(-_Amount, _Amount), 0f);
            }
        }
    }
}
