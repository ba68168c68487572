/*
 * Records the ball's position and a snapshot from every registered Undoable at each putt. Undo
 * restores the latest of both, stops the ball and raises OnUndo. The two stacks are always pushed
 * and popped together, so positions and snapshots stay paired.
 */
using System.Collections.Generic;
using UnityEngine;

public class UndoPutt : MonoBehaviour
{
	public interface iUndoable
	{
		void Undo();
	}

	public delegate void OnUndoEvent();
	public OnUndoEvent OnUndo;

	private Putt putt;
	private List<Undoable> undoables = new List<Undoable>();
	private Stack<Vector3> ballPositions = new Stack<Vector3>();
	private Stack<List<iUndoable>> undoData = new Stack<List<iUndoable>>();

	public void register(Undoable undoable)
	{
		undoables.Add(undoable);
	}

	private void Awake()
	{
		putt = gameObject.GetComponent<Putt>();
		putt.OnPutt += OnPutt;
	}

	void OnPutt(Vector3 velocity)
	{
		ballPositions.Push(transform.position);
		undoData.Push(undoables.ConvertAll(u => u.getUndoData()));
	}

	public void Undo()
	{
		if (ballPositions.Count == 0) { return; }

		transform.position = ballPositions.Pop();
		putt.Rigidbody3D.velocity = Vector3.zero;
		List<iUndoable> data = undoData.Pop();
		// Snapshots are matched to undoables by list index, so this relies on the registration
		// order not changing after a snapshot is taken.
		for (int i = 0; i < data.Count; ++i)
		{
			undoables[i].OnUndo(data[i]);
		}
		if (OnUndo != null)
		{
			OnUndo();
		}
	}
}
