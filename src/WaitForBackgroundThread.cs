/*
 * Awaiting WaitForBackgroundThread resumes the caller on a thread-pool thread; yielding
 * WaitForUpdate resumes a coroutine on the next frame.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

public class WaitForBackgroundThread {
    public ConfiguredTaskAwaitable.ConfiguredTaskAwaiter GetAwaiter() {
        return Task.Run(() => { }).ConfigureAwait(false).GetAwaiter();
    }
}

public class WaitForUpdate : CustomYieldInstruction
{
	public override bool keepWaiting
	{
	    get
	    {
	        return false;
	    }
	}
}
