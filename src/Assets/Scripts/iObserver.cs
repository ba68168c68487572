/// <summary>
/// Receives a parameterless callback when an iObservable it was added to notifies.
/// </summary>
public interface iObserver
{
	void OnNotify();
}
