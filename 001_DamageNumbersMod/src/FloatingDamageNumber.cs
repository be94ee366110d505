/*
 * Unity component that makes a TextMesh damage number rise, face away from the player's camera and
 * fade out over its lifetime, then destroys its own object.
 */
using UnityEngine;

public class FloatingDamageNumber : MonoBehaviour
{
    public float floatSpeed = 0.75f;
    public float lifetime = 1.2f;
    private TextMesh _textMesh;
    private float _startTime;
    private Transform _playerCameraTransform;

    private void Awake()
    {
        _textMesh = GetComponent<TextMesh>();
    }

    private void Start()
    {
        _startTime = Time.time;
        var player = GameManager.Instance?.World?.GetPrimaryPlayer();
        if (player != null)
        {
            _playerCameraTransform = player.cameraTransform;
        }
    }

    private void Update()
    {
        if (_playerCameraTransform == null || _textMesh == null)
        {
            Destroy(gameObject);
            return;
        }

        float elapsed = Time.time - _startTime;
        transform.position += Vector3.up * floatSpeed * Time.deltaTime;
        // Pointing forward away from the camera keeps the TextMesh text readable rather than
        // mirrored.
        transform.forward = transform.position - _playerCameraTransform.position;

        Color c = _textMesh.color;
        // Alpha falls linearly; with the default 1.2 s lifetime it is 0.5 after 0.6 s.
        c.a = 1f - (elapsed / lifetime);
        _textMesh.color = c;

        if (elapsed >= lifetime)
        {
            Destroy(gameObject);
        }
    }
}
