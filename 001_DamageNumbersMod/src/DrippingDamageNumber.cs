/*
 * Drives a one-shot drip animation for a TextMesh damage number. After a short hold in which it
 * grows to 1.2x, it falls with increasing speed and stretches vertically as it speeds up. It fades
 * linearly over its lifetime and turns toward the player's camera each frame until it destroys
 * itself.
 */
using UnityEngine;

public class DrippingDamageNumber : MonoBehaviour {
    private TextMesh _textMesh;
    private float _startTime;
    private Transform _playerCameraTransform;
    private Vector3 _initialScale;

    public float holdTime = 0.2f;
    public float dripAcceleration = 4.0f;
    public float lifetime = 1.0f;
    public float maxStretch = 3.0f;

    private float _currentVerticalSpeed = 0f;

    void Awake() {
        _textMesh = GetComponent<TextMesh>();
    }

    void Start() {
        _startTime = Time.time;
        _initialScale = transform.localScale;
        var player = GameManager.Instance?.World?.GetPrimaryPlayer();
        if (player != null)
            _playerCameraTransform = player.cameraTransform;
    }

    void Update() {
        // If no primary player was found in Start, or the object has no TextMesh, the number is
        // destroyed on its first frame.
        if (_playerCameraTransform == null || _textMesh == null) { Destroy(gameObject); return; }
        float elapsed = Time.time - _startTime;
        if (elapsed < holdTime) {
            // Initial hold at top - just scale up slightly to appear
            float popProgress = elapsed / holdTime;
            transform.localScale = Vector3.Lerp(_initialScale, _initialScale * 1.2f, popProgress);
        } else {
            // Drip phase
            _currentVerticalSpeed += dripAcceleration * Time.deltaTime;
            transform.position -= new Vector3(0, _currentVerticalSpeed * Time.deltaTime, 0);
            // Dynamically stretch while accelerating
            float stretchFactor = Mathf.Lerp(1.0f, maxStretch, _currentVerticalSpeed / (dripAcceleration * lifetime));
            transform.localScale = new Vector3(_initialScale.x, _initialScale.y * stretchFactor, _initialScale.z);
        }
        transform.forward = transform.position - _playerCameraTransform.position;
        Color col = _textMesh.color;
        col.a = 1f - (elapsed / lifetime);
        _textMesh.color = col;
        if (elapsed >= lifetime) {
            Destroy(gameObject);
        }
    }
}
