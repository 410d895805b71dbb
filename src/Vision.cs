/*
 * Tracks which Units are inside a left and a right trigger zone, so callers can ask whether either
 * side has a target. Each zone's PhysicsEventDispatcher reports enter and exit, and the handlers
 * add or remove the Unit found on the collider's attached rigidbody, with no duplicates kept.
 * Handlers are attached in OnEnable and detached in OnDisable, so nothing is tracked while the
 * component is disabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Vision : MonoBehaviour 
{
    [SerializeField]
    private PhysicsEventDispatcher leftVision;
    [SerializeField]
    private PhysicsEventDispatcher rightVision;

    private List<Unit> leftTargets;
    private List<Unit> rightTargets;

    #region properties

    // A unit destroyed or deactivated inside a zone sends no exit, so it is dropped here.
    public bool HasLeftTarget
    {
        get
        {
            leftTargets.RemoveAll(unit => unit == null || !unit.gameObject.active);
            return leftTargets.Count > 0;
        }
    }

    public bool HasRightTarget
    {
        get
        {
            rightTargets.RemoveAll(unit => unit == null || !unit.gameObject.active);
            return rightTargets.Count > 0;
        }
    }

    #endregion

    #region unity callbacks

    /// <summary>
    /// A serialized zone takes priority; otherwise a child named Left or Right is used, and if that
    /// child is missing, that side stays unwatched. The lists are created here, before OnEnable
    /// attaches handlers that use them.
    /// </summary>
    private void Awake()
    {
        Transform myTransform = transform;

        if (leftVision == null)
        {
            Transform leftTransform = myTransform.Find("Left");
            if (leftTransform != null)
            {
                leftVision = leftTransform.GetComponent<PhysicsEventDispatcher>();
            }
        }
        
        if (rightVision == null)
        {
            Transform rightTransform = myTransform.Find("Right");
            if (rightTransform != null)
            {
                rightVision = rightTransform.GetComponent<PhysicsEventDispatcher>();
            }
        }

        leftTargets = new List<Unit>();
        rightTargets = new List<Unit>();
    }

    protected virtual void OnEnable()
    {
        if (leftVision != null)
        {
            Debug.Log("add leftVision handle");
            leftVision.TriggerEnterHandler += HandleLeftVisionTriggerEnter;
            leftVision.TriggerExitHandler += HandleLeftVisionTriggerExit;
        }

        if (rightVision != null)
        {
            Debug.Log("add rightVision handle");
            rightVision.TriggerEnterHandler += HandleRightVisionTriggerEnter;
            rightVision.TriggerExitHandler += HandleRightVisionTriggerExit;
        }
    }

    /// <summary>
    /// Detaching mirrors OnEnable, so the dispatchers stop calling into a disabled or destroyed
    /// component.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (leftVision != null)
        {
            leftVision.TriggerEnterHandler -= HandleLeftVisionTriggerEnter;
            leftVision.TriggerExitHandler -= HandleLeftVisionTriggerExit;
        }

        if (rightVision != null)
        {
            rightVision.TriggerEnterHandler -= HandleRightVisionTriggerEnter;
            rightVision.TriggerExitHandler -= HandleRightVisionTriggerExit;
        }
    }

    #endregion

    #region event handle

    private void HandleLeftVisionTriggerEnter(Collider other)
    {
        // The Unit is looked up on the attached rigidbody's object, so a unit's child colliders
        // count as that unit. The Contains check keeps a single entry per unit.
        Unit unit = other.attachedRigidbody.GetComponent<Unit>();
        if (unit != null && leftTargets.Contains(unit) == false)
        {
            leftTargets.Add(unit);
        }
    }

    protected void HandleLeftVisionTriggerExit(Collider other)
    {
        // A single exit removes the unit, and an exit for a unit never added changes nothing.
        Unit unit = other.attachedRigidbody.GetComponent<Unit>();
        if (unit != null)
        {
            leftTargets.Remove(unit);
        }
    }

    private void HandleRightVisionTriggerEnter(Collider other)
    {
        Unit unit = other.attachedRigidbody.GetComponent<Unit>();
        if (unit != null && rightTargets.Contains(unit) == false)
        {
            rightTargets.Add(unit);
        }
    }

    protected void HandleRightVisionTriggerExit(Collider other)
    {
        Unit unit = other.attachedRigidbody.GetComponent<Unit>();
        if (unit != null)
        {
            rightTargets.Remove(unit);
        }
    }

    #endregion
}
