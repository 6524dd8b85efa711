/*
 * Turns changes in the hidden serialized _position, such as values keyed by an Animator, into
 * movement of the transform. The object moves only between BeginMove and EndMove. Each Update adds
 * the difference since the last frame, so the movement is relative to wherever the object is.
 */
using UnityEngine;

public class RootAnimation : MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    private Vector3 _position;

    private Vector3 _oldPosition;

    private bool _isAnimation;

    // Animator
    private Animator animator;

    //　初期化
    void Start()
    {
        //　Animatorを取得
        animator = GetComponent<Animator>();
    }

    // 更新
    void Update ()
    {
        if (!_isAnimation)
            return;
        
        // Example: _oldPosition (0,0,0) and _position (0,2,0) move the object up 2. The baseline
        // then becomes (0,2,0), so the next frame adds nothing unless _position changes again.
        Vector3 subPosition = (_position - _oldPosition);
        transform.position += subPosition;
        _oldPosition = _position;
    }


    /* プロパティ -------------------------------------------------------*/
    public Vector3 Position
    {
        set { _position = value; }
    }

    public Vector3 OldPosition
    {
        set { _oldPosition = value; }
    }

    //アニメーションの移動を開始する
    public void BeginMove()
    {
        // Resetting the baseline keeps the first frame from jumping by any change made before
        // BeginMove.
        _oldPosition = _position;
        _isAnimation = true;
    }
    
    //アニメーションの移動を終了する
    public void EndMove()
    {
        _isAnimation = false;
    }

    //アニメーションが終了したタイミングで呼ばれるのでそのゲームオブジェクトを削除する
    public void Destroy()
    {
        // Resolves to the inherited Object.Destroy(Object), not to this parameterless method.
        Destroy(gameObject);
    }
}
