/*
 * Animates a fire damage number as a rising wisp. It climbs steadily from its spawn point and
 * sways sideways on a sine wave while fading linearly. It faces the player's camera and is
 * destroyed after lifetime.
 */
using UnityEngine;

public class WispyDamageNumber : MonoBehaviour {
    private TextMesh _textMesh;
    private float _startTime;
    private Transform _playerCameraTransform;
    private Vector3 _initialPosition;
    public float floatSpeed = 0.3f;
    public float lifetime = 1.8f;
    public float swayFrequency = 2f;
    public float swayAmplitude = 0.25f;
    void Awake() {
        _textMesh = GetComponent<TextMesh>();
    }
    void Start() {
        _startTime = Time.time;
        _initialPosition = transform.position;
        var player = GameManager.Instance?.World?.GetPrimaryPlayer();
        if (player != null)
            _playerCameraTransform = player.cameraTransform;
    }
    void Update() {
        if (_playerCameraTransform == null || _textMesh == null) {
            Destroy(gameObject); return;
        }
        float elapsed = Time.time - _startTime;
        // Vertical 
        float yOffset = elapsed * floatSpeed;
        // Lateral 
        float xOffset = Mathf.Sin(elapsed * swayFrequency) * swayAmplitude;
        transform.position = _initialPosition + new Vector3(xOffset, yOffset, 0);
        transform.forward = transform.position - _playerCameraTransform.position;
        Color col = _textMesh.color;
        col.a = 1f - (elapsed / lifetime);
        _textMesh.color = col;
        if (elapsed >= lifetime) {
            Destroy(gameObject); 
        }
    }
}
