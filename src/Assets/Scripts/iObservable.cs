/// <summary>
/// The subject side of an observer pairing: it collects iObserver instances and notifies them.
/// </summary>
public interface iObservable
{
	void addObserver(iObserver o);
	void notify();
}
