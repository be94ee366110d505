/*
 * Animates a bow damage number that appears closer to the player at half size and holds there. It
 * then zooms back to its spawn point while growing to full size. Alpha falls linearly across the
 * whole lifetime, and the number faces the camera until it is destroyed.
 */
using UnityEngine;

public class ZoomingDamageNumber : MonoBehaviour {
    private TextMesh _textMesh;
    private float _startTime;
    private Transform _playerCameraTransform;
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private Vector3 _initialScale;
    public float zoomDistance = 1.2f;
    public float lifetime = 0.6f;
    public float holdTime = 0.4f;
    void Awake() {
        _textMesh = GetComponent<TextMesh>();
    }
    void Start() {
        _startTime = Time.time;
        _initialScale = transform.localScale;
        var player = GameManager.Instance?.World?.GetPrimaryPlayer();
        if (player != null)
            _playerCameraTransform = player.cameraTransform;

        _endPosition = transform.position;
        // The start point lies zoomDistance (1.2) along the line from the spawn point toward the
        // camera.
        Vector3 directionToPlayer = (_playerCameraTransform.position - _endPosition).normalized;
        _startPosition = _endPosition + (directionToPlayer * zoomDistance);

        transform.position = _startPosition;
        transform.localScale = _initialScale * 0.5f;
    }
    void Update() {
        if (_playerCameraTransform == null || _textMesh == null) { Destroy(gameObject); return; }
        float elapsed = Time.time - _startTime;
        if (elapsed > holdTime) {
            float zoomTime = lifetime - holdTime;
            // Only the last lifetime - holdTime seconds (0.2 with the defaults) are used for
            // motion; elapsed 0.5 gives progress 0.5, and by then alpha is already 1 - 0.5/0.6 ≈
            // 0.17.
            float zoomProgress = (elapsed - holdTime) / zoomTime;
            transform.position = Vector3.Lerp(_startPosition, _endPosition, zoomProgress);
            transform.localScale = Vector3.Lerp(_initialScale * 0.5f, _initialScale, zoomProgress);
        } else {
            // Static at start position during hold
            transform.position = _startPosition;
        }
        transform.forward = transform.position - _playerCameraTransform.position;
        float progress = elapsed / lifetime;
        Color col = _textMesh.color;
        col.a = 1f - progress;
        _textMesh.color = col;
        if (elapsed >= lifetime) {
            Destroy(gameObject);
        }
    }
}
