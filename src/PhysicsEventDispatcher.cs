using UnityEngine;

/// <summary>
/// 物理Eventディスパッチャー
/// </summary>
public class PhysicsEventDispatcher : MonoBehaviour
{
    #region Delegates

    /// <summary>
    /// コリジョンハンドラー
    /// </summary>
    /// <param name="collision">コリジョン</param>
    public delegate void CollisionHandler(Collision collision);

    /// <summary>
    /// トリガーハンドラー
    /// </summary>
    /// <param name="other">コライダー</param>
    public delegate void TriggerHandler(Collider other);

    #endregion

    #region Events

    /// <summary>
    /// コリジョン開始ハンドラー
    /// </summary>
    public event CollisionHandler CollisionEnterHandler;
    
    /// <summary>
    /// コリジョン中ハンドラー
    /// </summary>
    public event CollisionHandler CollisionStayHandler;
    
    /// <summary>
    /// コリジョン終了ハンドラー
    /// </summary>
    public event CollisionHandler CollisionExitHandler;
    
    /// <summary>
    /// トリガー開始ハンドラー
    /// </summary>
    public event TriggerHandler TriggerEnterHandler;
    
    /// <summary>
    /// トリガー中ハンドラー
    /// </summary>
    public event TriggerHandler TriggerStayHandler;
    
    /// <summary>
    /// トリガー終了ハンドラー
    /// </summary>
    public event TriggerHandler TriggerExitHandler;

    #endregion

    #region Methods

    /// <summary>
    /// コリジョン開始時
    /// </summary>
    /// <param name="collision">コリジョン</param>
    private void OnCollisionEnter(Collision collision)
    {
        // Unity finds these private methods by name, so renaming one silently stops its event. An
        // event with no listeners is null, and invoking it would throw.
        if (CollisionEnterHandler != null)
        {
            // Listeners run in subscription order; an exception in one skips those after it.
            CollisionEnterHandler.Invoke(collision);
        }
    }
    
    /// <summary>
    /// コリジョン中
    /// </summary>
    /// <param name="collision">コリジョン</param>
    private void OnCollisionStay(Collision collision)
    {
        // Stay callbacks repeat on every physics step while contact lasts, so listeners here run
        // often.
        if (CollisionStayHandler != null)
        {
            CollisionStayHandler.Invoke(collision);
        }
    }
    
    /// <summary>
    /// コリジョン終了時
    /// </summary>
    /// <param name="collision">コリジョン</param>
    private void OnCollisionExit(Collision collision)
    {
        // Unity sends collision messages only when a Rigidbody is involved in the contact.
        if (CollisionExitHandler != null)
        {
            CollisionExitHandler.Invoke(collision);
        }
    }
    
    /// <summary>
    /// トリガー開始時
    /// </summary>
    /// <param name="other">コライダー</param>
    private void OnTriggerEnter(Collider other)
    {
        // Trigger messages need a collider marked as trigger, and they arrive instead of collision
        // messages for that contact.
        if (TriggerEnterHandler != null)
        {
            TriggerEnterHandler.Invoke(other);
        }
    }

    /// <summary>
    /// トリガー中
    /// </summary>
    /// <param name="other">コライダー</param>
    private void OnTriggerStay(Collider other)
    {
        // Repeats every physics step while the other collider stays inside.
        if (TriggerStayHandler != null)
        {
            TriggerStayHandler.Invoke(other);
        }
    }

    /// <summary>
    /// トリガー終了時
    /// </summary>
    /// <param name="other">コライダー</param>
    private void OnTriggerExit(Collider other)
    {
        if (TriggerExitHandler != null)
        {
            TriggerExitHandler.Invoke(other);
        }
    }

    #endregion
}
