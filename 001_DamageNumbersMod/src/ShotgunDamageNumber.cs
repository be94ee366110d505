/*
 * Animates one shotgun damage number. It starts pushed outward from its spawn point and pops in
 * from zero scale. It then slides back to the spawn point while fading and is destroyed at
 * lifetime, facing the player's camera throughout.
 */
using UnityEngine;

public class ShotgunDamageNumber : MonoBehaviour {
    private TextMesh _textMesh;
    private float _startTime;
    private Transform _playerCameraTransform;
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private Vector3 _initialScale;
    /// <summary>
    /// Must be set before Start runs, because Start uses it to place the start point; if it is left
    /// at zero the number does not move.
    /// </summary>
    public Vector3 OutwardDirection { get; set; }
    public float burstRadius = 0.5f;
    public float lifetime = 0.7f;
    public float popInDuration = 0.15f;

    void Awake() {
        _textMesh = GetComponent<TextMesh>();
    }

    void Start() {
        _startTime = Time.time;
        _initialScale = transform.localScale;
        var player = GameManager.Instance?.World?.GetPrimaryPlayer();
        if (player != null) _playerCameraTransform = player.cameraTransform;
        _endPosition = transform.position;
        _startPosition = _endPosition + (OutwardDirection * burstRadius);
        transform.position = _startPosition;
        transform.localScale = Vector3.zero;
    }

    void Update() {
        if (_playerCameraTransform == null || _textMesh == null) { Destroy(gameObject); return; }
        float elapsed = Time.time - _startTime;
        // Clamped progress drives both position and alpha: with the defaults, elapsed 0.35 puts
        // the number halfway back (0.25 units out) at alpha 0.5.
        float progress = Mathf.Clamp01(elapsed / lifetime);
        transform.position = Vector3.Lerp(_startPosition, _endPosition, progress);
        if (elapsed < popInDuration) {
            transform.localScale = Vector3.Lerp(Vector3.zero, _initialScale, elapsed / popInDuration);
        } else {
            transform.localScale = _initialScale;
        }
        transform.forward = transform.position - _playerCameraTransform.position;
        Color col = _textMesh.color;
        col.a = 1f - progress;
        _textMesh.color = col;
        if (elapsed >= lifetime) {
            Destroy(gameObject);
        }
    }
}
