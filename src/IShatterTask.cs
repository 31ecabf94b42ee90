/// <summary>
/// Defines a task to be executed by an asynchronous object shatter.
/// These tasks must be multithreaded and self-contained
/// </summary>
public interface IShatterTask {
	/// <summary>
	/// Called to run the task. This may be called more than once, but it recommended that
	/// tasks only perform their main purpose (i.e. this is usually where the task is performed).
	/// Subsequent calls to Run are likely to be for things like thread synchronization,
	/// and there should be no subsequent processing after the first Run call is completed.
	/// The execution time on the main thread should be extremely minimal.
	/// </summary>
	void Run();
}
