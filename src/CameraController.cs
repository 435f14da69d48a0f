/*
 * Moves and pitches the object this component sits on from keyboard input, and puts it back to its
 * starting pose on demand. Start records that pose. Each frame Update runs movement, then pitch,
 * then reset, so a reset pressed in a frame overrides that frame's movement and pitch.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public float moveSpeed = 5f;       // 移動速度
    public float rotationSpeed = 50f;   // 回転速度

    private Vector3 initialPosition;    // 初期位置
    private Quaternion initialRotation; // 初期回転

    void Start()
    {
        // 初期位置と回転を保存
        initialPosition = transform.position;
        initialRotation = transform.rotation;
    }

    void Update()
    {
        HandleMovement();
        HandleRotation();
        HandleReset();
    }

    /// <summary>
    /// Builds an offset for this frame along the object's own axes, and opposite keys held together
    /// cancel out. At moveSpeed 5 and 60 fps, each held key adds about 0.083 units per frame.
    /// </summary>
    void HandleMovement()
    {
        Vector3 direction = Vector3.zero;

        // 左右移動
        if (Input.GetKey(KeyCode.LeftArrow)) direction.x -= moveSpeed * Time.deltaTime;
        if (Input.GetKey(KeyCode.RightArrow)) direction.x += moveSpeed * Time.deltaTime;

        // 上下移動
        if (Input.GetKey(KeyCode.UpArrow)) direction.y += moveSpeed * Time.deltaTime;
        if (Input.GetKey(KeyCode.DownArrow)) direction.y -= moveSpeed * Time.deltaTime;

        // 奥手前移動
        if (Input.GetKey(KeyCode.U)) direction.z -= moveSpeed * Time.deltaTime;
        if (Input.GetKey(KeyCode.D)) direction.z += moveSpeed * Time.deltaTime;

        // カメラを移動
        transform.Translate(direction, Space.Self);
    }

    void HandleRotation()
    {
        // シフトキーを押しているか確認
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // 上下視野調整
            float rotation = 0f;
            if (Input.GetKey(KeyCode.UpArrow)) rotation -= rotationSpeed * Time.deltaTime;
            if (Input.GetKey(KeyCode.DownArrow)) rotation += rotationSpeed * Time.deltaTime;

            // カメラを回転
            transform.Rotate(rotation, 0, 0);
        }
    }

    void HandleReset()
    {
        if (Input.GetKeyDown(KeyCode.Backspace)) // Backspaceキーでリセット
        {
            transform.position = initialPosition;
            transform.rotation = initialRotation;
        }
    }
}
