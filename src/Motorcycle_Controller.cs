/*
 * Moves the bike along +x from input flags set elsewhere. Below _MaxSpeed it adds force, braking
 * pulls x velocity to zero, and lean changes at _LeanSpeed (60 by default) per second each way,
 * settling back when leftORright is false. Past 75° of lean, about 1.25 s of holding one side from
 * upright, the rigidbody freezes and MenuManager is told of the crash. The rigidbody is frozen
 * from Awake until UnFreezeWheels, and the finish trigger freezes it again. A checkpoint saves its
 * name and the level time under keys ending in the level number.
 */
using UnityEngine;

public class Motorcycle_Controller : MonoBehaviour {

    public static Motorcycle_Controller Instance;
    public GameObject body;
    public bool accelerate, brake, left, right, leftORright;
    public float _Power = 10f, _BrakePower = 20f, _MaxSpeed = 15f, _LeanSpeed = 60f, _CrashAngle = 75f;
    private float _Lean;
    private Rigidbody _Rigidbody;

    void Awake() {
        Instance = this;
        _Rigidbody = GetComponent<Rigidbody>();
        _Rigidbody.isKinematic = true; // frozen until the countdown ends
    }

    public void UnFreezeWheels() {
        _Rigidbody.isKinematic = false;
    }

    void Update() {
        if (_Rigidbody.isKinematic) {
            return;
        }
        if (accelerate && _Rigidbody.velocity.x < _MaxSpeed) {
            _Rigidbody.AddForce(new Vector3(_Power, 0f, 0f));
        }
        if (brake) {
            Vector3 v = _Rigidbody.velocity;
            v.x = Mathf.MoveTowards(v.x, 0f, _BrakePower * Time.deltaTime);
            _Rigidbody.velocity = v;
        }
        // lean back / forward, settle upright when no lean is held
        if (left) {
            _Lean += _LeanSpeed * Time.deltaTime;
        }
        if (right) {
            _Lean -= _LeanSpeed * Time.deltaTime;
        }
        if (!leftORright) {
            _Lean = Mathf.MoveTowards(_Lean, 0f, _LeanSpeed * Time.deltaTime);
        }
        if (Mathf.Abs(_Lean) > _CrashAngle) {
            _Rigidbody.isKinematic = true;
            MenuManager.Instance.Crashed();
        }
    }

    void OnTriggerEnter(Collider other) {
        int level = MenuManager.Instance._LevelNumber;
        if (other.gameObject.tag == "Finish") {
            _Rigidbody.isKinematic = true;
            MenuManager.Instance.Finished();
        }
        else if (other.gameObject.tag == "CheckPoint") {
            PlayerPrefs.SetString("CheckPoint" + level, other.gameObject.name);
            PlayerPrefs.SetFloat("CheckPointTime" + level, MenuManager.Instance._LevelTimer);
            PlayerPrefs.Save();
        }
    }
}
