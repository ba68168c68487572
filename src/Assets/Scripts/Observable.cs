/*
 * Base for components that hold a list of observers and call OnNotify on each one when notify
 * runs, dropping entries that are null or destroyed. The lists are created in Awake, so subclasses
 * that override Awake must call base.Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Observable : MonoBehaviour, iObservable
{
	private List<iObserver> observers;
	private Stack<iObserver> removing;

	public void addObserver(iObserver o)
	{
		observers.Add(o);
	}

	public void notify()
	{
		removing.Clear();
		int count = 0;
		foreach (iObserver i in observers)
		{
			// The cast uses Unity's equality, so destroyed components compare equal to null;
			// removal waits until after the loop because the list can't change during foreach.
			if (i == null || (MonoBehaviour) i == null)
			{
				removing.Push(i);
				continue;
			}

			count++;
			i.OnNotify();
		}

		Debug.Log(count + " view updated from " + this.name + ", " + removing.Count + " being removed");
		while (removing.Count > 0)
		{
			observers.Remove(removing.Pop());
		}
	}

	private void initialize()
	{
		if (observers == null)
		{
			observers = new List<iObserver>();
		}
		if (removing == null)
		{
			removing = new Stack<iObserver>();
		}
	}

	protected virtual void Awake()
	{
		initialize();
	}

	protected virtual void Start()
	{
		notify();
	}
}
