/*
 * Animates an explosive damage number. It pops from zero scale to 1.5x its original size over
 * popDuration, then holds that size while shaking around its spawn point. It fades to transparent
 * by lifetime and stays turned toward the player's camera until it destroys itself.
 */
using System;
using UnityEngine;

public class ExplosiveDamageNumber : MonoBehaviour {
    private TextMesh _textMesh;
    private float _startTime;
    private Transform _playerCameraTransform;
    private Vector3 _initialScale;
    private Vector3 _initialPosition;
    public float popDuration = 0.2f;
    public float maxScaleMultiplier = 1.5f;
    public float lifetime = 1.0f;
    public float shakeAmount = 0.05f;
    void Awake() {
        _textMesh = GetComponent<TextMesh>();
    }
    void Start() {
        _startTime = Time.time;
        _initialScale = transform.localScale;
        _initialPosition = transform.position;
        transform.localScale = Vector3.zero;
        var player = GameManager.Instance?.World?.GetPrimaryPlayer();
        if (player != null)
            _playerCameraTransform = player.cameraTransform;
    }
    void Update() {
        if (_playerCameraTransform == null || _textMesh == null) {
            Destroy(gameObject); return;
        }
        float elapsed = Time.time - _startTime;
        if (elapsed < popDuration) {
            float popProgress = elapsed / popDuration;
            transform.localScale = Vector3.Lerp(Vector3.zero, _initialScale * maxScaleMultiplier, popProgress);
        } else {
            // Hold scale, do vibration shake
            transform.localScale = _initialScale * maxScaleMultiplier;
            // The shake offset is re-rolled each frame from the fixed spawn point, so it never
            // drifts and stays within shakeAmount (0.05) of that point.
            transform.position = _initialPosition + (UnityEngine.Random.insideUnitSphere * shakeAmount);
        }
        transform.forward = transform.position - _playerCameraTransform.position;
        // Fade is measured from the end of the pop; with the defaults, elapsed 0.6 gives
        // (0.6-0.2)/0.8 = 0.5, so alpha 0.5.
        float fadeProgress = (elapsed - popDuration) / (lifetime - popDuration);
        Color col = _textMesh.color;
        col.a = 1f - fadeProgress;
        _textMesh.color = col;
        if (elapsed >= lifetime) {
            Destroy(gameObject); 
        }
    }
}
