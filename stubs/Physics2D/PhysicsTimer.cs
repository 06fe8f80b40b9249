// Stand-in for Physics2D.NET's PhysicsTimer, written from BattleBots' own calls: a foreground thread that
// calls back about every target interval, until it is stopped or disposed.
using System;
using System.Diagnostics;
using System.Threading;

namespace Physics2DDotNet
{
	/// <summary>
	/// Called by a PhysicsTimer with the seconds since its last call
	/// </summary>
	public delegate void PhysicsCallback (float dt, float trueDt);
	
	public class PhysicsTimer : IDisposable
	{
		private PhysicsCallback m_Callback;
		private TimeSpan m_Interval;
		private volatile Thread m_Thread;
		private bool m_Disposed;
		
		public PhysicsTimer (PhysicsCallback callback, float targetInterval)
		{
			this.m_Callback = callback;
			this.m_Interval = TimeSpan.FromSeconds (targetInterval);
		}
		
		/// <summary>
		/// Setting it true starts the calls, unless they run already or the timer is disposed
		/// </summary>
		public bool IsRunning {
			get { return this.m_Thread != null; }
			set {
				lock (this) {
					if (this.m_Disposed || value == (this.m_Thread != null)) {
						return;
					}
					this.m_Thread = value ? new Thread (this.Run) : null;
					if (value) {
						this.m_Thread.Start ();
					}
				}
			}
		}
		
		private void Run ()
		{
			Stopwatch watch = Stopwatch.StartNew ();
			double last = 0;
			while (this.m_Thread == Thread.CurrentThread) {
				Thread.Sleep (this.m_Interval);
				if (this.m_Thread != Thread.CurrentThread) {
					break;
				}
				double now = watch.Elapsed.TotalSeconds;
				this.m_Callback ((float)(now - last), (float)(now - last));
				last = now;
			}
		}
		
		/// <summary>
		/// Ends the calls for good, waiting for one that is under way on another thread
		/// </summary>
		public void Dispose ()
		{
			Thread thread;
			lock (this) {
				this.m_Disposed = true;
				thread = this.m_Thread;
				this.m_Thread = null;
			}
			if (thread != null && thread != Thread.CurrentThread) {
				thread.Join ();
			}
		}
	}
}
