/*
 * Spins an object around a center point at a fixed angular velocity every frame, and supports undo
 * by saving and restoring its transform.
 */
using UnityEngine;

public class Rotatable: Undoable
{
    [SerializeField]
    private Vector3 Velocity;
    [SerializeField]
    private Transform center;

    private Rigidbody r3d;

    public override UndoPutt.iUndoable getUndoData()
    {
        return new RotatableData(this);
    }

    public override void OnUndo(UndoPutt.iUndoable data)
    {
        data.Undo();
    }

    protected override void Awake()
    {
        base.Awake();
        r3d = gameObject.transform.GetComponentInChildren<Rigidbody>();
    }

    /// <summary>
    /// The child rigidbody takes this transform's current rotation before the turn advances.
    /// Velocity's direction is the axis and its magnitude is degrees per second, so (0, 90, 0)
    /// turns 90 degrees a second around the up axis.
    /// </summary>
    void Update()
    {
        r3d.MoveRotation(transform.rotation);
        transform.RotateAround(center.position, Velocity.normalized, Velocity.magnitude * Time.deltaTime);
    }
    /// <summary>
    /// Holds the position and rotation captured when getUndoData was called; Undo writes both back
    /// to the same object.
    /// </summary>
    private class RotatableData : UndoPutt.iUndoable
    {
        Rotatable rotatable;
        Vector3 position;
        Quaternion rotation;

        public RotatableData(Rotatable rotatable)
        {
            this.rotatable = rotatable;
            position = rotatable.transform.position;
            rotation = rotatable.transform.rotation;
        }

        public void Undo()
        {
            rotatable.transform.position = position;
            rotatable.transform.rotation = rotation;
        }
    }
}
