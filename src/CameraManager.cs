using UnityEngine;

/// <summary>
/// Keeps the camera over the player's unit (its own z kept), or at a locked position while the
/// camera is locked.
/// </summary>
public class CameraManager : MonoBehaviour
{
    private Player _player;

    // カメラ固定
    private bool _isLock;
    private Vector3 _lockPosition;

    /// <summary>
    /// カメラをプレイヤーに合わせる
    /// </summary>
    public void UpdateCamera()
    {
        if (!_player)
            _player = GameObject.Find("Player").GetComponent<Player>();

        Vector3 position = _isLock ? _lockPosition : _player.Unit.transform.position;
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    /// <summary>
    /// カメラを指定位置に固定する
    /// </summary>
    public void LockCamera(Vector3 position)
    {
        _isLock = true;
        _lockPosition = position;
    }

    /// <summary>
    /// カメラの固定を解除する
    /// </summary>
    public void UnlockCamera()
    {
        _isLock = false;
    }
}
