/*
 * Animates a short electric zap damage number. Every frame it jumps to a random point near its
 * spawn point and takes a random scale, giving a flickering jitter. Meanwhile it fades out over
 * lifetime and faces the player's camera, then destroys itself.
 */
using System;
using UnityEngine;

public class ZappingDamageNumber : MonoBehaviour {
    private TextMesh _textMesh;
    private float _startTime;
    private Transform _playerCameraTransform;
    private Vector3 _initialPosition;
    private Vector3 _initialScale;
    public float lifetime = 0.4f;
    public float jitterAmount = 0.02f;
    public float flickerAmount = 0.5f;

    void Awake() {
        _textMesh = GetComponent<TextMesh>();
    }

    void Start() {
        _startTime = Time.time;
        _initialPosition = transform.position;
        _initialScale = transform.localScale;
        var player = GameManager.Instance?.World?.GetPrimaryPlayer();
        if (player != null)
            _playerCameraTransform = player.cameraTransform;
    }

    void Update() {
        if (_playerCameraTransform == null || _textMesh == null) {
            Destroy(gameObject);
            return;
        }
        float elapsed = Time.time - _startTime;
        float progress = elapsed / lifetime;

        // Jitter
        Vector3 jitterOffset = UnityEngine.Random.insideUnitSphere * jitterAmount;
        // Offsets are re-rolled from the saved spawn point each frame, so the jitter stays within
        // jitterAmount instead of accumulating.
        transform.position = _initialPosition + jitterOffset;

        // Flicker
        float scaleMultiplier = 1f + UnityEngine.Random.Range(-flickerAmount, flickerAmount);
        transform.localScale = _initialScale * scaleMultiplier;

        // Billboard
        transform.forward = transform.position - _playerCameraTransform.position;

        // Fade out
        Color col = _textMesh.color;
        col.a = 1f - progress;
        _textMesh.color = col;

        if (elapsed >= lifetime) {
            Destroy(gameObject);
        }
    }
}
